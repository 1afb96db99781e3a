/*
 * Builds an n-sided prism as a flat triangle list. CreatePositions returns a cap at z = 1, a cap
 * at z = -1 and the side faces. CreateNormals returns one normal per vertex in the same order, 12
 * × sideCount entries each.
 */
using System;
using System.Linq;
using SlimDX;

namespace Jolt.Demo.DistortedMemories.Models
{
    public static class Prism
    {
        /// <summary>
        /// sideCount must be at least 2, since the cap wedge reads angles[1].
        /// </summary>
        public static Vector3[] CreatePositions(int sideCount)
        {
            var angles = Enumerable
                .Range(0, sideCount)
                .Select(i => (float)(2*Math.PI*i/sideCount))
                .ToArray();

            // One cap wedge at z = 1, from the center to the corners at angles 0 and 2π/sideCount.
            var triangle = new[]
                               {
                                   new Vector3(0, 0, 1),
                                   new Vector3(1, 0, 1),
                                   new Vector3((float)Math.Cos(angles[1]), (float)Math.Sin(angles[1]), 1)
                               };

            // One side face as two triangles, along the edge between the unit-circle points at 60°
            // and 120°. Rotated by angle + π/sideCount, these edges meet the rotated wedges'
            // corners when sideCount is 6.
            var rectangle = new[]
                                {
                                    new Vector3(-0.5f, 0.866025f, 1),
                                    new Vector3( 0.5f, 0.866025f, 1),
                                    new Vector3(-0.5f, 0.866025f, -1),

                                    new Vector3(-0.5f, 0.866025f, -1),
                                    new Vector3( 0.5f, 0.866025f, 1),
                                    new Vector3( 0.5f, 0.866025f, -1)
                                };

            var angleOffset = (float) Math.PI/sideCount;
            
            var side = angles
                .Select(angle => Matrix.RotationZ(angle + angleOffset))
                .SelectMany(matrix => Vector3.TransformCoordinate(triangle, ref matrix))
                .ToArray();
            
            // The opposite cap: z is mirrored and the order reversed, which flips the winding so
            // it faces the other way.
            var top = side
                .Reverse()
                .Select(v => new Vector3(v.X, v.Y, -v.Z));

            var bodyside = angles
                .Select(angle => Matrix.RotationZ(angle + angleOffset))
                .SelectMany(matrix => Vector3.TransformCoordinate(rectangle, ref matrix))
                .ToArray();
            
            // The final scale of 0.8 puts the caps at z = ±0.8 with corner radius 0.8.
            return new Vector3[0]
                .Concat(side)
                .Concat(top)
                .Concat(bodyside)
                .Select(v => Vector3.Multiply(v, 0.8f))
                .ToArray();
        }

        public static Vector3[] CreateNormals(int sideCount)
        {
            // Normals point at the middle of each side: the rectangle's 90 degrees turned by the
            // (i + 0.5) steps of CreatePositions.
            var angles = Enumerable
                .Range(0, sideCount)
                .Select(i => (float)(2 * Math.PI * (i + .5) / sideCount + Math.PI / 2))
                .ToArray();

            // The +Z normals go to the first cap, built at z = 1, and the -Z normals to the cap at
            // z = -1.
            var top = Enumerable.Repeat(Vector3.UnitZ, 3*sideCount);
            var bot = Enumerable.Repeat(-Vector3.UnitZ, 3*sideCount);
            // Six normals per side face, one for each vertex of its two triangles.
            var side = angles
                .Select(angle => new Vector3((float)Math.Cos(angle), (float)Math.Sin(angle), 0))
                .SelectMany(v => Enumerable.Repeat(v, 6))
                .ToArray();

            return new Vector3[0]
                .Concat(top)
                .Concat(bot)
                .Concat(side)
                .ToArray();
        }
    }
}
