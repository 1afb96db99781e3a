/*
 * Generates broken rings: each segment index z yields a few arcs of square-section tube lying on a
 * circle around the Z axis at depth z. CreateSegment builds a square profile and a straight path
 * along X. NaiveExtrude sweeps the profile along the path into a grid, ConvertToTriangles turns
 * the grid into a triangle list, and end caps are added. CylinderTransform then bends the straight
 * tube into an arc by using each X as a rotation angle. Every random choice comes from one static
 * fixed-seed generator, so the output depends on call order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using SlimDX;
using SlimDX.D3DCompiler;
using SlimDX.Direct3D11;
using Device = SlimDX.Direct3D11.Device;
using FilterFlags = SlimDX.Direct3D11.FilterFlags;
using MapFlags = SlimDX.Direct3D11.MapFlags;
using Resource = SlimDX.Direct3D11.Resource;

namespace Jolt.Demo.DistortedMemories.Models
{
    public class CircleModel : ModelBase<CircleModel.Vertex>
    {
        /// <summary>
        /// Number of segments CreateVertices builds, one per z from 0 to _count - 1.
        /// </summary>
        private int _count;

        /// <summary>
        /// Pack = 1 keeps the fields at byte offsets 0, 16, 32 and 48, the same offsets the
        /// InputElements in CreateInputLayout use; each vertex is 52 bytes.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
        public struct Vertex : IVertex
        {
            public Vector4 Position;
            public Vector4 Normal;
            public Color4 Color;
            public float Rotation;
        }

        public CircleModel(int count)
        {
            _count = count;
        }

        /// <summary>
        /// With a fixed seed, the same sequence of calls gives the same geometry on every run. A
        /// second CreateVertices call continues the sequence and so gives different arcs.
        /// </summary>
        private static Random _random = new Random(1415926535);

        protected override InputLayout CreateInputLayout(ShaderSignature signature)
        {
            var elements = new[]
                {
                    new InputElement("POSITION", 0, SlimDX.DXGI.Format.R32G32B32A32_Float, 0, 0),
                    new InputElement("NORMAL", 0, SlimDX.DXGI.Format.R32G32B32A32_Float, sizeof(float) * 4, 0),
                    new InputElement("COLOR", 0, SlimDX.DXGI.Format.R32G32B32A32_Float, sizeof(float) * 2 * 4, 0),
                    new InputElement("ROTATION", 0, SlimDX.DXGI.Format.R32_Float, sizeof(float) * 3 * 4, 0)
                };

            return new InputLayout(Engine.Instance.Device, signature, elements);
        }

        public override Matrix CreateWorldMatrix(double time)
        {
            return base.CreateWorldMatrix(time);
        }

        public override Vertex[] CreateVertices()
        {
            // Flattens segments per z, then arcs per segment, into one triangle list.
            return Enumerable
                .Range(0, _count)
                .Select(z => CreateSegment(z))
                .SelectMany(segment => segment)
                .SelectMany(block => block)
                .ToArray();
        }

        public static IEnumerable<IEnumerable<Vertex>> CreateSegment(int z)
        {
            // Stored in every vertex's Rotation for this segment; the sign is negative for even z
            // and positive for odd z.
            var r = 0.1f * _random.NextFloat() * (2 * (z % 2) - 1);

            var positions = new[,]
                {
                    // l-r d u
                    {0, 1, 1},
                    {0, 1, -1},
                    {0, -1, -1},
                    {0, -1, 1}
                };

            var normals = new[,]
                {
                    {0, 1, 0},
                    {0, 0, -1},
                    {0, -1, 0},
                    {0, 0, 1}
                };

            var colors = new[]
                {
                    Color.Gray, Color.White, Color.White, Color.White
                };

            // Eight vertices, two per face: ((i + 1) / 2) % 4 gives corners 0,1,1,2,2,3,3,0, so
            // vertices 2k and 2k+1 run from corner k to corner k+1. Doubling the corners lets each
            // face carry its own flat normal and color; the +Y face is gray and the other three
            // are white.
            var profile = Enumerable
                .Range(0, 8)
                .Select(i =>
                            {
                                var v = new Vertex
                                            {
                                                Position =
                                                    new Vector4(
                                                    positions[((i + 1) / 2) % 4, 0],
                                                    positions[((i + 1) / 2) % 4, 1],
                                                    positions[((i + 1) / 2) % 4, 2], 1),
                                                Normal = new Vector4(
                                                    normals[i / 2, 0],
                                                    normals[i / 2, 1],
                                                    normals[i / 2, 2], 0),
                                                Color = colors[i / 2]
                                            };

                                return v;
                            })
                .ToArray();

            // One to four arcs per segment. Offset picks the start in units of π/16, so its 32
            // possible values cover the full circle.
            var count = 1 + _random.Next(4);
            var offset = _random.Next(32);
            var lod = 5;
            for (int it = 0; it < count; it++)
            {
                // Each arc spans at least 8 units: with count 4 it is 8 + Next(2), so 8 or 9
                // units, and with count 1 it is 8 to 15 units. At π/16 per unit, 8 units make a
                // quarter circle.
                var profileCount = 8 + _random.Next(8 / count);
                // Uses lod points per unit plus one closing point, with X running from π·offset/16
                // to π·(offset + profileCount)/16. For example, profileCount 8 gives 41 points, 40
                // quads per face, and 40 × 4 × 6 = 960 vertices.
                var path = Enumerable
                    .Range(lod * offset, lod * profileCount + 1)
                    .Select(i =>
                                {
                                    var v = new Vertex
                                                {
                                                    Position = new Vector4((float)Math.PI * i / 16f / lod, 0, 0, 1)
                                                };

                                    return v;
                                })
                    .ToArray();

                var grid = NaiveExtrude(profile, path);
                var vertices = ConvertToTriangles(grid).ToArray();

                // Indices into profile[2 * index] pick corners 0,1,3 and 3,1,2, two triangles
                // covering the square at the path start. The list is reversed so this cap, facing
                // -X, winds opposite to the end cap.
                var start = new[] {0, 1, 3, 3, 1, 2}
                    .Reverse()
                    .Select(index =>
                                {
                                    var en = profile[2 * index].Position.XYZ()
                                        + path[0].Position.XYZ();

                                    return new Vertex
                                               {
                                                   Position = new Vector4(en, 1),
                                                   Normal = -Vector4.UnitX,
                                                   Color = Color.White
                                               };
                                })
                    .ToArray();

                var end = new[] {0, 1, 3, 3, 1, 2}
                    .Select(index =>
                                {
                                    var en = profile[2 * index].Position.XYZ()
                                        + path.Last().Position.XYZ();

                                    return new Vertex
                                               {
                                                   Position = new Vector4(en, 1),
                                                   Normal = Vector4.UnitX,
                                                   Color = Color.White
                                               };
                                })
                    .ToArray();

                vertices = new Vertex[0]
                    .Concat(start)
                    .Concat(vertices)
                    .Concat(end)
                    .ToArray();

                vertices = CylinderTransform(vertices, z).ToArray();

                // Set after CylinderTransform because that method builds new vertices that copy
                // only position, normal and color.
                vertices = vertices.Select(v => { v.Rotation = r; return v; }).ToArray();

                yield return vertices;

                // The next arc starts after this one plus a random gap of 0 to 16 / count - 1
                // units.
                offset += profileCount + _random.Next(16 / count);
            }
        }

        /// <summary>
        /// Row i holds the whole profile moved by path point i; normals and colors are copied from
        /// the profile unchanged.
        /// </summary>
        private static Vertex[,] NaiveExtrude(Vertex[] profile, Vertex[] path)
        {
            var grid = new Vertex[path.Length, profile.Length];

            for (int i = 0; i < path.Length; i++)
            {
                for (int j = 0; j < profile.Length; j++)
                {
                    var v = profile[j];
                    v.Position.X += path[i].Position.X;
                    v.Position.Y += path[i].Position.Y;
                    v.Position.Z += path[i].Position.Z;
                    grid[i, j] = v;
                }
            }

            return grid;
        }

        /// <summary>
        /// j steps by 2 because profile vertices come in edge pairs (j, j + 1). Each step emits a
        /// quad of two triangles between rows i and i + 1.
        /// </summary>
        private static IEnumerable<Vertex> ConvertToTriangles(Vertex[,] grid)
        {
            var pathCount = grid.GetLength(0) - 1;
            var profileCount = grid.GetLength(1) - 1;
            
            for (int i = 0; i < pathCount; i++)
            for (int j = 0; j < profileCount; j += 2)
            {
                yield return grid[i, j + 1];
                yield return grid[i + 1, j + 1];
                yield return grid[i, j];

                yield return grid[i, j];
                yield return grid[i + 1, j + 1];
                yield return grid[i + 1, j];
            }
        }

        /// <summary>
        /// Y and Z are scaled to 0.1 and 0.2, lifted by 1 in Y and moved to depth z, then X becomes
        /// the angle of a rotation about Z. A profile point at Y = 1 ends at radius 1.1, and then
        /// at 4.4 once X and Y are multiplied by 4, so the +Y face lies outside. Normals get the
        /// matrix but not the factor 4.
        /// </summary>
        private static IEnumerable<Vertex> CylinderTransform(IEnumerable<Vertex> vertices, float z)
        {
            foreach (var vertex in vertices)
            {
                var m = Matrix.Scaling(0.1f, 0.1f, 0.2f) * Matrix.Translation(0, 1, z) *
                        Matrix.RotationZ(vertex.Position.X);

                var pos = new Vector3(0, vertex.Position.Y, vertex.Position.Z);
                var nor = new Vector3(vertex.Normal.X, vertex.Normal.Y, vertex.Normal.Z);

                pos = Vector3.TransformCoordinate(pos, m);
                pos = new Vector3(4 * pos.X, 4 * pos.Y, pos.Z);
                nor = Vector3.TransformNormal(nor, m);

                yield return new Vertex
                                 {
                                     Position = new Vector4(pos, 1),
                                     Normal = new Vector4(nor, 0),
                                     Color = vertex.Color
                                 };
            }
        }
    }
}
