/*
 * Supplies a large textured sphere mesh: a 33 by 33 VectorGrid is bent into a sphere, scaled by
 * 100 on every axis, and flattened into position, normal and texture coordinate triangle lists
 * that are zipped into PNTVertex values. Each frame the world matrix turns the sphere with the
 * beat, and Draw binds the input layout and vertex buffer supplied by ModelBase before drawing.
 */
using Jolt;
using Jolt.Data;
using SlimDX;
using SlimDX.D3DCompiler;
using SlimDX.Direct3D11;
using System;
using System.Linq;
using ShaderFlags = SlimDX.D3DCompiler.ShaderFlags;

namespace Jolt.Demo.DistortedMemories.Models
{
    public class BackgroundModel : ModelBase<PNTVertex>
    {
        protected override InputLayout CreateInputLayout(ShaderSignature signature)
        {
            return PNTVertex.CreateInputLayout(signature);
        }

        public override Matrix CreateWorldMatrix(double beat)
        {
            // Pitch stays at a quarter turn, while roll equals the beat in radians, so beat 2
            // gives about 115 degrees of roll.
            return Matrix.RotationYawPitchRoll(0, (float)(Math.PI / 2), (float)beat);
        }

        public override PNTVertex[] CreateVertices()
        {
            VectorGrid grid = new VectorGrid(33, 33).TransformToSphere().Transform(Matrix.Scaling(100, 100, 100));

            Vector4[] positions = grid.ConvertToTriangleList();
            Vector4[] normals = grid.CreateNormalGrid().ConvertToTriangleList();
            Vector4[] texCoords = grid.CreateTextureGrid().ConvertToTriangleList();
            // Index i is shared across the three arrays, so they must have the same length and
            // order; positions.Length sets the vertex count.
            return Enumerable.Range(0, positions.Length).Select(i => new PNTVertex()
            {
                Position = positions[i],
                Normal = normals[i],
                TexCoord = texCoords[i],
            }).ToArray();
        }

        public override void Draw(DeviceContext context, EffectPass pass)
        {
            context.InputAssembler.InputLayout = GetInputLayout(pass.Description.Signature);
            context.InputAssembler.PrimitiveTopology = SlimDX.Direct3D11.PrimitiveTopology.TriangleList;
            context.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(Buffer, VertexSize, 0));
            context.Draw(VertexCount, 0);
        }
    }
}
