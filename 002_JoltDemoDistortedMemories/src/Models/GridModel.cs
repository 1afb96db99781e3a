/*
 * Builds a 128 by 128 field of small cubes. Each grid cell gets a copy of the cube from
 * BasicShapes, shrunk to the cell size and offset to the cell's place in the range -1 to 1. Every
 * vertex of a cube carries the same texture coordinate, taken at the cell centre. The world matrix
 * only moves the whole field 40 units along Z and ignores time.
 */
using Jolt;
using SlimDX;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using SlimDX.Direct3D11;
using SlimDX.D3DCompiler;

namespace Jolt.Demo.DistortedMemories.Models
{
    public class GridModel : ModelBase<PNTVertex>
    {
        public override Matrix CreateWorldMatrix(double time)
        {
            return Matrix.Translation(0, 0, 40);
        }

        protected override InputLayout CreateInputLayout(ShaderSignature signature)
        {
            return PNTVertex.CreateInputLayout(signature);
        }

        public override PNTVertex[] CreateVertices()
        {
            int size = 128;
            Point[] points = Enumerable.Range(0, size * size).Select(xy => new Point(xy % size, xy / size)).ToArray();
            // X and Y get an extra 0.7 factor that Z lacks. W is 0 here and in pos, so the sum
            // stays 0.
            Vector4[] positions = BasicShapes.CreateCubePositions().Select(p => new Vector4(0.7f * p.X / size, 0.7f * p.Y / size, p.Z / size, 0)).ToArray();
            Vector4[] normals = BasicShapes.CreateCubeNormals();
            List<PNTVertex> vertices = new List<PNTVertex>();
            foreach (var point in points)
            {
                // At size 128, cell (0,0) lands at -1, and cell (127,127) lands at about 0.984.
                var pos = new Vector4(2f * point.X / size - 1, 2f * point.Y / size - 1, 0, 0);
                // Samples the cell centre: cell (0,0) reads 0.5/128, about 0.0039, so the whole
                // cube shows one colour from the texture.
                var tex = new Vector4((point.X + 0.5f) * 1f / size, (point.Y + 0.5f) * 1f / size, 0, 0);
                for (int i = 0; i < positions.Length; i++)
                {
                    vertices.Add(new PNTVertex()
                    {
                        Position = positions[i] + pos,
                        Normal = normals[i],
                        TexCoord = tex,
                    });
                }
            }
            return vertices.ToArray();
        }
    }
}
