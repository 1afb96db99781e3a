/*
 * Builds an unindexed cube of 36 vertices, two triangles per face, and a matching per-vertex array
 * of face normals.
 */
using System;
using System.Linq;
using SlimDX;

namespace Jolt.Demo.DistortedMemories.Models
{
	public static class BasicShapes
	{
		public static Vector4[] CreateCubePositions()
		{
			var side = new[]
			{
				new Vector4( -1, -1, 1, 1),
				new Vector4(  1, -1, 1, 1),
				new Vector4( -1,  1, 1, 1),
				new Vector4( -1,  1, 1, 1),
				new Vector4(  1, -1, 1, 1),
				new Vector4(  1,  1, 1, 1)
			};

			// Identity, three quarter-turns about Y and two about X carry the +Z face to the other
			// five faces.
			var rotations = new[]
			{
				Matrix.Identity,
				Matrix.RotationY(1 * MathHelper.PiOver2),
				Matrix.RotationY(2 * MathHelper.PiOver2),
				Matrix.RotationY(3 * MathHelper.PiOver2),
				Matrix.RotationX(1 * MathHelper.PiOver2),
				Matrix.RotationX(3 * MathHelper.PiOver2)
			};

			return (from i in Enumerable.Range(0, 6)
					from v in Vector4.Transform(side, ref rotations[i])
					select v
					).ToArray();
		}

		public static Vector4[] CreateCubeNormals()
		{
			// These follow the order of the rotations, so normal i belongs to face i. The Y
			// quarter-turn sends +Z to +X, and the X quarter-turn sends it to -Y.
			var normals = new[]
			{
				Vector4.UnitZ,
				Vector4.UnitX,
				-Vector4.UnitZ, 
				-Vector4.UnitX,
				-Vector4.UnitY,
				Vector4.UnitY,
			};

			return (from v in normals
				   from i in Enumerable.Repeat(v, 6)  // 6 vertices for each face
				   select i
				   ).ToArray();
		}
	}
}
