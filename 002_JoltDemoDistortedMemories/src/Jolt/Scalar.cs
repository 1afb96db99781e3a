namespace Jolt
{
    public static class Scalar
    {
        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * t;
        }

        /// <summary>
        /// The inverse of Lerp: 0 at a, 1 at b, beyond them outside that range.
        /// </summary>
        public static float AntiLerp(float a, float b, float x)
        {
            return (x - a) / (b - a);
        }
    }

    public static class MathHelper
    {
        public const float Pi = (float)System.Math.PI;
        public const float PiOver2 = Pi / 2;
    }
}
