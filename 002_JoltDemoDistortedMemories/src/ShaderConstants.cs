/*
 * Holds the shared shader inputs as static state. Callers set World, View, Lights, Colors, Time
 * and Rocket, and then call Save. Save can first replace Projection with a fixed 1280 by 720
 * perspective. It then calls Calculate, so the combined matrices match the current World and View,
 * and writes every value into the effect's variables by name. Because the state is static, the
 * World used by a draw must be set before the Save that goes with it.
 */
using SlimDX;
using SlimDX.Direct3D11;

namespace Jolt.Demo.DistortedMemories
{
    public static class ShaderConstants
    {
        public static Matrix World { get; set; }
        public static Matrix WorldIT { get; set; }
        public static Matrix View { get; set; }
        public static Matrix Projection { get; set; }
        public static Matrix WorldView { get; private set; }
        public static Matrix WorldViewIT { get; private set; }
        public static Matrix WorldViewProjection { get; private set; }
        public static Vector4[] Lights { get; private set; }
        public static Vector4[] ViewLights { get; private set; }
        public static dynamic Rocket { get; set; }
        public static float Time { get; set; }
        public static Color4[] Colors { get; private set; }

        /// <summary>
        /// Lights and Colors are fixed four-element arrays that callers fill in place; they are
        /// never reallocated.
        /// </summary>
        static ShaderConstants()
        {
            Lights = new Vector4[4];
            Colors = new Color4[4];
        }

        public static void Calculate()
        {
            var view = View;
            // Recomputed on each call, so any value assigned to WorldIT through its setter is
            // overwritten.
            WorldIT = Matrix.Transpose(Matrix.Invert(World));
            WorldView = World * View;
            WorldViewIT = Matrix.Transpose(Matrix.Invert(WorldView));
            WorldViewProjection = World * View * Projection;
            // Moves the lights into view space; an entry with W of 1 is treated as a point and one
            // with W of 0 as a direction.
            ViewLights = Vector4.Transform(Lights, ref view);
        }

        public static void Save(Effect effect, bool autoProject = true)
        {
            // Uses a vertical field of view of 1 radian (about 57 degrees), an aspect of 1280/720
            // (about 1.78), a near plane of 1 and a far plane of 10000.
            if (autoProject) { Projection = Matrix.PerspectiveFovRH(1.0f, (float)1280 / 720, 1, 10000); }
            Calculate();
            // Matrices are uploaded transposed to match HLSL's default column-major packing.
            effect.GetVariableByName("World").AsMatrix().SetMatrixTranspose(World);
            effect.GetVariableByName("View").AsMatrix().SetMatrixTranspose(View);
            effect.GetVariableByName("Projection").AsMatrix().SetMatrixTranspose(Projection);
            effect.GetVariableByName("WorldView").AsMatrix().SetMatrixTranspose(WorldView);
            effect.GetVariableByName("WorldViewIT").AsMatrix().SetMatrixTranspose(WorldViewIT);
            effect.GetVariableByName("WorldViewProjection").AsMatrix().SetMatrixTranspose(WorldViewProjection);
            effect.GetVariableByName("Lights").AsVector().Set(ViewLights);
            effect.GetVariableByName("Time").AsScalar().Set(Time);
            // Rocket is dynamic, so a missing Distortion, Blur or Crisp member fails only at run
            // time, on this line.
            effect.GetVariableByName("Distortion").AsScalar().Set(Rocket.Distortion);
            effect.GetVariableByName("Blur").AsScalar().Set(Rocket.Blur);
            effect.GetVariableByName("Crisp").AsScalar().Set(Rocket.Crisp);
            effect.GetVariableByName("Colors").AsVector().Set(Colors);
        }
    }
}
