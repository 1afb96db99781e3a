using SlimDX;

namespace Jolt
{
    public static class RandomExtensions
    {
        /// <summary>
        /// A float in [0, 1).
        /// </summary>
        public static float NextFloat(this System.Random random)
        {
            // 24 random bits, as many as a float holds, so the result never rounds up to 1.
            return random.Next(1 << 24) / (float)(1 << 24);
        }
    }

    public static class VectorExtensions
    {
        public static Vector3 XYZ(this Vector4 vector)
        {
            return new Vector3(vector.X, vector.Y, vector.Z);
        }
    }
}
