/*
 * Places a single-vertex model by time. CreateWorldMatrix converts the time into a row with
 * JoltRocketClient and picks the offset by row range, leaving the model at the origin outside rows
 * 1152 to 2175.
 */
using System;
using SlimDX;
using SlimDX.D3DCompiler;
using SlimDX.Direct3D11;
using Device = SlimDX.Direct3D11.Device;
using MapFlags = SlimDX.Direct3D11.MapFlags;
using Resource = SlimDX.Direct3D11.Resource;

namespace Jolt.Demo.DistortedMemories.Models
{
    public class FluxModel : ModelBase<PVertex>
    {
        public FluxModel()
        {
        }

        public override PVertex[] CreateVertices()
        {
            return new[] { new PVertex() };
        }

        protected override InputLayout CreateInputLayout(ShaderSignature signature)
        {
            // One three-float element at offset 0; its semantic name has to match the input of the
            // shader whose signature is passed in.
            var elements = new[]
                               {
                                   new InputElement("WHATEVER", 0, SlimDX.DXGI.Format.R32G32B32_Float, 0, 0)
                               };

            return new InputLayout(Engine.Instance.Device, signature, elements);
        }

        public override Matrix CreateWorldMatrix(double time)
        {
            var world = Matrix.Identity;
            var row = JoltRocketClient.ConvertTimeToRow(time);

            var z = 0f;
            var y = 0f;
            var x = 0f;
            // For rows 1152 to 1663, z = 30 - 30 × local, so z is 30 at local 0 and 0 at local 1.
            // Meanwhile x and y circle with radius 0.5 at frequencies 1.3 and 1.
            if (32*36 <= row && row < 1664)
            {
                var local = Scalar.AntiLerp(32*36, 1664, row);
                x = 0.5f*(float)Math.Cos(1.3*time);
                y = 0.5f*(float)Math.Sin(1*time);
                z = 30 - 30*local;
            }
            else if (1664 <= row && row < 2176)
            {
                // Rows 1664 to 2175 use the same motion with radius 5 at a fixed depth of -20.
                x = 5f * (float)Math.Cos(1.3 * time);
                y = 5f * (float)Math.Sin(1 * time);
                z = -20;
            }

            // Scaling comes before the translation, so x, y and z offsets are not scaled.
            world *= Matrix.Scaling(0.3f, 0.3f, 1)*Matrix.Translation(x, y, z);

            return world;
        }
    }
}
