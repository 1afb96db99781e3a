// A stand-in for SlimDX written for this project: the math here is real, in Direct3D's convention
// (row vectors, v * M, row-major M11..M44, right-handed ...RH builders); Direct3D is a plain
// stand-in.
using System;

namespace SlimDX
{
    public struct Vector2
    {
        public float X;
        public float Y;

        public Vector2(float x, float y)
        {
            X = x;
            Y = y;
        }
    }

    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static Vector3 Zero => new Vector3(0, 0, 0);
        public static Vector3 UnitX => new Vector3(1, 0, 0);
        public static Vector3 UnitY => new Vector3(0, 1, 0);
        public static Vector3 UnitZ => new Vector3(0, 0, 1);

        public static Vector3 operator +(Vector3 left, Vector3 right) => new Vector3(left.X + right.X, left.Y + right.Y, left.Z + right.Z);
        public static Vector3 operator -(Vector3 left, Vector3 right) => new Vector3(left.X - right.X, left.Y - right.Y, left.Z - right.Z);
        public static Vector3 operator -(Vector3 value) => new Vector3(-value.X, -value.Y, -value.Z);
        public static Vector3 operator *(Vector3 value, float scale) => new Vector3(value.X * scale, value.Y * scale, value.Z * scale);
        public static Vector3 operator *(float scale, Vector3 value) => value * scale;

        public static Vector3 Multiply(Vector3 value, float scale) => value * scale;

        public static float Distance(Vector3 value1, Vector3 value2) => Length(value1 - value2);

        /// <summary>
        /// A zero vector stays zero, as in D3DX.
        /// </summary>
        public static Vector3 Normalize(Vector3 value)
        {
            var length = Length(value);
            return length == 0 ? value : value * (1 / length);
        }

        public static Vector3 Lerp(Vector3 start, Vector3 end, float amount) => start + amount * (end - start);

        /// <summary>
        /// Transforms (x, y, z, 1) and divides by the resulting w.
        /// </summary>
        public static Vector3 TransformCoordinate(Vector3 coordinate, Matrix transform)
        {
            var v = Vector4.Transform(new Vector4(coordinate, 1), transform);
            return new Vector3(v.X / v.W, v.Y / v.W, v.Z / v.W);
        }

        public static Vector3[] TransformCoordinate(Vector3[] coordinates, ref Matrix transform)
        {
            var m = transform;
            return Array.ConvertAll(coordinates, c => TransformCoordinate(c, m));
        }

        /// <summary>
        /// Transforms (x, y, z, 0): the translation row does not apply.
        /// </summary>
        public static Vector3 TransformNormal(Vector3 normal, Matrix transform)
        {
            var v = Vector4.Transform(new Vector4(normal, 0), transform);
            return new Vector3(v.X, v.Y, v.Z);
        }

        public static float Dot(Vector3 left, Vector3 right) => left.X * right.X + left.Y * right.Y + left.Z * right.Z;

        public static Vector3 Cross(Vector3 left, Vector3 right) => new Vector3(
            left.Y * right.Z - left.Z * right.Y,
            left.Z * right.X - left.X * right.Z,
            left.X * right.Y - left.Y * right.X);

        private static float Length(Vector3 value) => (float)Math.Sqrt(Dot(value, value));
    }

    public struct Vector4
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public Vector4(float x, float y, float z, float w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }

        public Vector4(Vector3 value, float w)
            : this(value.X, value.Y, value.Z, w)
        {
        }

        public static Vector4 Zero => new Vector4(0, 0, 0, 0);
        public static Vector4 UnitX => new Vector4(1, 0, 0, 0);
        public static Vector4 UnitY => new Vector4(0, 1, 0, 0);
        public static Vector4 UnitZ => new Vector4(0, 0, 1, 0);
        public static Vector4 UnitW => new Vector4(0, 0, 0, 1);

        public static Vector4 operator +(Vector4 left, Vector4 right) => new Vector4(left.X + right.X, left.Y + right.Y, left.Z + right.Z, left.W + right.W);
        public static Vector4 operator -(Vector4 left, Vector4 right) => new Vector4(left.X - right.X, left.Y - right.Y, left.Z - right.Z, left.W - right.W);
        public static Vector4 operator -(Vector4 value) => new Vector4(-value.X, -value.Y, -value.Z, -value.W);
        public static Vector4 operator *(Vector4 value, float scale) => new Vector4(value.X * scale, value.Y * scale, value.Z * scale, value.W * scale);
        public static Vector4 operator *(float scale, Vector4 value) => value * scale;

        /// <summary>
        /// The row vector times the matrix: vector * transform.
        /// </summary>
        public static Vector4 Transform(Vector4 vector, Matrix transform) => new Vector4(
            vector.X * transform.M11 + vector.Y * transform.M21 + vector.Z * transform.M31 + vector.W * transform.M41,
            vector.X * transform.M12 + vector.Y * transform.M22 + vector.Z * transform.M32 + vector.W * transform.M42,
            vector.X * transform.M13 + vector.Y * transform.M23 + vector.Z * transform.M33 + vector.W * transform.M43,
            vector.X * transform.M14 + vector.Y * transform.M24 + vector.Z * transform.M34 + vector.W * transform.M44);

        public static Vector4[] Transform(Vector4[] vectors, ref Matrix transform)
        {
            var m = transform;
            return Array.ConvertAll(vectors, v => Transform(v, m));
        }
    }

    public struct Matrix
    {
        public float M11, M12, M13, M14;
        public float M21, M22, M23, M24;
        public float M31, M32, M33, M34;
        public float M41, M42, M43, M44;

        public static Matrix Identity => new Matrix { M11 = 1, M22 = 1, M33 = 1, M44 = 1 };

        public static Matrix operator *(Matrix left, Matrix right)
        {
            float[] a = left.ToArray(), b = right.ToArray(), product = new float[16];
            for (var i = 0; i < 4; i++)
                for (var j = 0; j < 4; j++)
                    for (var k = 0; k < 4; k++)
                        product[4 * i + j] += a[4 * i + k] * b[4 * k + j];
            return FromArray(product);
        }

        /// <summary>
        /// Gauss-Jordan elimination with partial pivoting, in double precision. A singular matrix
        /// gives infinities or NaNs.
        /// </summary>
        public static Matrix Invert(Matrix matrix)
        {
            var a = Array.ConvertAll(matrix.ToArray(), x => (double)x);
            var inverse = Array.ConvertAll(Identity.ToArray(), x => (double)x);
            for (var column = 0; column < 4; column++)
            {
                var pivot = column;
                for (var row = column + 1; row < 4; row++)
                    if (Math.Abs(a[4 * row + column]) > Math.Abs(a[4 * pivot + column]))
                        pivot = row;

                var divisor = a[4 * pivot + column];
                for (var j = 0; j < 4; j++)
                {
                    (a[4 * column + j], a[4 * pivot + j]) = (a[4 * pivot + j], a[4 * column + j]);
                    (inverse[4 * column + j], inverse[4 * pivot + j]) = (inverse[4 * pivot + j], inverse[4 * column + j]);
                    a[4 * column + j] /= divisor;
                    inverse[4 * column + j] /= divisor;
                }

                for (var row = 0; row < 4; row++)
                {
                    var factor = a[4 * row + column];
                    if (row == column || factor == 0)
                        continue;
                    for (var j = 0; j < 4; j++)
                    {
                        a[4 * row + j] -= factor * a[4 * column + j];
                        inverse[4 * row + j] -= factor * inverse[4 * column + j];
                    }
                }
            }

            return FromArray(Array.ConvertAll(inverse, x => (float)x));
        }

        public static Matrix Transpose(Matrix matrix)
        {
            var a = matrix.ToArray();
            var transposed = new float[16];
            for (var i = 0; i < 16; i++)
                transposed[i] = a[4 * (i % 4) + i / 4];
            return FromArray(transposed);
        }

        public static Matrix Translation(float x, float y, float z)
        {
            var m = Identity;
            m.M41 = x;
            m.M42 = y;
            m.M43 = z;
            return m;
        }

        public static Matrix Translation(Vector3 amount) => Translation(amount.X, amount.Y, amount.Z);

        public static Matrix Scaling(float x, float y, float z) => new Matrix { M11 = x, M22 = y, M33 = z, M44 = 1 };

        public static Matrix RotationX(float angle)
        {
            float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
            return new Matrix { M11 = 1, M22 = c, M23 = s, M32 = -s, M33 = c, M44 = 1 };
        }

        public static Matrix RotationY(float angle)
        {
            float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
            return new Matrix { M11 = c, M13 = -s, M22 = 1, M31 = s, M33 = c, M44 = 1 };
        }

        public static Matrix RotationZ(float angle)
        {
            float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
            return new Matrix { M11 = c, M12 = s, M21 = -s, M22 = c, M33 = 1, M44 = 1 };
        }

        /// <summary>
        /// Roll about Z first, then pitch about X, then yaw about Y.
        /// </summary>
        public static Matrix RotationYawPitchRoll(float yaw, float pitch, float roll) => RotationZ(roll) * RotationX(pitch) * RotationY(yaw);

        public static Matrix LookAtRH(Vector3 eye, Vector3 target, Vector3 up)
        {
            var zAxis = Vector3.Normalize(eye - target);
            var xAxis = Vector3.Normalize(Vector3.Cross(up, zAxis));
            var yAxis = Vector3.Cross(zAxis, xAxis);
            return new Matrix
            {
                M11 = xAxis.X, M12 = yAxis.X, M13 = zAxis.X,
                M21 = xAxis.Y, M22 = yAxis.Y, M23 = zAxis.Y,
                M31 = xAxis.Z, M32 = yAxis.Z, M33 = zAxis.Z,
                M41 = -Vector3.Dot(xAxis, eye), M42 = -Vector3.Dot(yAxis, eye), M43 = -Vector3.Dot(zAxis, eye), M44 = 1
            };
        }

        /// <summary>
        /// Maps view depth -znear..-zfar to 0..1, with w = -z.
        /// </summary>
        public static Matrix PerspectiveFovRH(float fov, float aspect, float znear, float zfar)
        {
            var yScale = (float)(1 / Math.Tan(fov / 2));
            return new Matrix
            {
                M11 = yScale / aspect,
                M22 = yScale,
                M33 = zfar / (znear - zfar),
                M34 = -1,
                M43 = znear * zfar / (znear - zfar)
            };
        }

        private float[] ToArray() => new[] { M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44 };

        private static Matrix FromArray(float[] a) => new Matrix
        {
            M11 = a[0], M12 = a[1], M13 = a[2], M14 = a[3],
            M21 = a[4], M22 = a[5], M23 = a[6], M24 = a[7],
            M31 = a[8], M32 = a[9], M33 = a[10], M34 = a[11],
            M41 = a[12], M42 = a[13], M43 = a[14], M44 = a[15]
        };
    }

    /// <summary>
    /// Red, green, blue and alpha in 0..1, laid out in that order like a float4 colour.
    /// </summary>
    public struct Color4
    {
        public float Red;
        public float Green;
        public float Blue;
        public float Alpha;

        public Color4(float red, float green, float blue)
        {
            Red = red;
            Green = green;
            Blue = blue;
            Alpha = 1;
        }

        /// <summary>
        /// Scales all four components, alpha too.
        /// </summary>
        public static Color4 operator *(float scale, Color4 color) => new Color4
        {
            Red = scale * color.Red,
            Green = scale * color.Green,
            Blue = scale * color.Blue,
            Alpha = scale * color.Alpha
        };

        public static implicit operator Color4(System.Drawing.Color color) => new Color4
        {
            Red = color.R / 255f,
            Green = color.G / 255f,
            Blue = color.B / 255f,
            Alpha = color.A / 255f
        };
    }
}
