using System;
using System.Collections.Generic;
using SlimDX;

namespace Jolt.Data
{
    /// <summary>
    /// One Vector4 per point of a width by height grid, at first the point's grid coordinates
    /// scaled to 0..1 (W = 1).
    /// </summary>
    public class VectorGrid
    {
        private readonly Vector4[,] _points;

        public VectorGrid(int width, int height)
        {
            Width = width;
            Height = height;
            _points = new Vector4[width, height];
            Transform((x, y, v) => new Vector4(x / (width - 1f), y / (height - 1f), 0, 1));
        }

        private int Width { get; }
        private int Height { get; }

        /// <summary>
        /// Wraps the unit square around the unit sphere: X runs around the Z axis, Y from the +Z
        /// pole to the -Z pole.
        /// </summary>
        public VectorGrid TransformToSphere()
        {
            return Transform((x, y, v) =>
            {
                var longitude = 2 * Math.PI * v.X;
                var latitude = Math.PI * v.Y;
                return new Vector4(
                    (float)(Math.Sin(latitude) * Math.Cos(longitude)),
                    (float)(Math.Sin(latitude) * Math.Sin(longitude)),
                    (float)Math.Cos(latitude),
                    1);
            });
        }

        public VectorGrid Transform(Matrix matrix)
        {
            return Transform((x, y, v) => Vector4.Transform(v, matrix));
        }

        public VectorGrid Transform(Func<int, int, Vector4, Vector4> transform)
        {
            for (var y = 0; y < Height; y++)
            {
                for (var x = 0; x < Width; x++)
                {
                    _points[x, y] = transform(x, y, _points[x, y]);
                }
            }

            return this;
        }

        /// <summary>
        /// The normal at each point, across the neighbouring points (clamped at the edges); zero
        /// where the neighbours coincide, as at a sphere's poles.
        /// </summary>
        public VectorGrid CreateNormalGrid()
        {
            return new VectorGrid(Width, Height).Transform((x, y, v) =>
            {
                var du = this[Math.Min(x + 1, Width - 1), y] - this[Math.Max(x - 1, 0), y];
                var dv = this[x, Math.Min(y + 1, Height - 1)] - this[x, Math.Max(y - 1, 0)];
                return new Vector4(Vector3.Normalize(Vector3.Cross(du.XYZ(), dv.XYZ())), 0);
            });
        }

        /// <summary>
        /// Texture coordinates: the grid coordinates scaled to 0..1.
        /// </summary>
        public VectorGrid CreateTextureGrid()
        {
            return new VectorGrid(Width, Height).Transform((x, y, v) => new Vector4(v.X, v.Y, 0, 0));
        }

        /// <summary>
        /// Two triangles per cell, in the same order for every grid of the same size.
        /// </summary>
        public Vector4[] ConvertToTriangleList()
        {
            var triangles = new List<Vector4>();
            for (var y = 0; y < Height - 1; y++)
            {
                for (var x = 0; x < Width - 1; x++)
                {
                    triangles.Add(this[x, y]);
                    triangles.Add(this[x + 1, y]);
                    triangles.Add(this[x, y + 1]);

                    triangles.Add(this[x, y + 1]);
                    triangles.Add(this[x + 1, y]);
                    triangles.Add(this[x + 1, y + 1]);
                }
            }

            return triangles.ToArray();
        }

        private Vector4 this[int x, int y]
        {
            get { return _points[x, y]; }
        }
    }
}
