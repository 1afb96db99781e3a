/*
 * Grows a seeded random point cloud shaped like a branching stalk and spins it about Z, 35 units
 * out. GenerateTree yields rings of points for one tapering stem. Up to level 2 it then recurses
 * into three side stems that start at the stem's top with half its height and a third of its
 * radius. Levels 0 to 3 give 1 + 3 + 9 + 27 = 40 stems.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SlimDX;
using SlimDX.Direct3D11;
using Buffer = SlimDX.Direct3D11.Buffer;
using SlimDX.D3DCompiler;

namespace Jolt.Demo.DistortedMemories.Models
{
	public class BroccoliModel : ModelBase<PVertex>
	{
		public override PVertex[] CreateVertices()
		{
			var r = new Random(1415926535);
			return GenerateTree(r, 0, 10, 1, Vector3.Zero, 0, 0, 0)
				.Select(p => new PVertex { Position = new Vector4(p, 1) })
				.ToArray();
		}
	
		public IEnumerable<Vector3> GenerateTree(Random random, int level, float height, float startRadius, Vector3 bottom, float xa, float ya, float za)
		{
			var mat = Matrix.RotationX(xa) * Matrix.RotationY(ya) * Matrix.RotationZ(za);

			// Z is cleared after the rotation is built, so each child's Z angle is only its slot:
			// 0, 2π/3 or 4π/3.
			za = 0;

			// small wheel
			for (float top = 0; top < height / 2; top += 0.1f)
			{
				var tr = top / (height / 2);
				var r = Scalar.Lerp(startRadius, startRadius / 3, tr);
				
				// The point count scales with ring radius: a ring of radius 1 gets 100 points, and
				// one of radius 0.5 gets 50.
				var n2 = 100 * r;
				for (int i = 0; i < n2; i++)
				{
					var theta = 2 * Math.PI * random.NextDouble();
					var offset = new Vector3
							(
								r * random.NextFloat() * (float)Math.Cos(theta),
								r * random.NextFloat() * (float)Math.Sin(theta),
								top
							);

					var position = bottom + Vector3.TransformCoordinate(offset, mat);

					yield return position;
				}
			}

			if (level <= 2)
			{
				var nextBottom = bottom + Vector3.TransformCoordinate(height / 2 * Vector3.UnitZ, mat);

				var stemGenerators = new Vector3[3][];
				for (int i= 0; i< 3; i++)
				{
					var xa1 = xa + 0.5f + 1.0f * random.NextFloat();
					var ya1 = ya + 0.5f + 1.0f * random.NextFloat();
					var za1 = za + i * 2 * MathHelper.Pi / 3;
					
					var generator = GenerateTree(random, level + 1, height / 2, startRadius / 3, nextBottom, xa1, ya1, za1);
					// Each child is generated in full before anything is yielded. The children
					// therefore draw from the random sequence in a fixed order, and their points
					// can be interleaved afterwards.
					stemGenerators[i] = generator.ToArray();
				}

				for (var i = 0; i < stemGenerators[0].Length; i++)
					for (int m = 0; m < 3; m++)
					{
						yield return stemGenerators[m][i];
					}
			}
		}

		protected override InputLayout CreateInputLayout(ShaderSignature signature)
		{
			return new InputLayout
				(
					Engine.Instance.Device,
					signature,
					new[]
						{
							new InputElement("POSITION", 0, SlimDX.DXGI.Format.R32G32B32A32_Float, 0, 0),
						}
				);
		}

		public override Matrix CreateWorldMatrix(double time)
		{
			var t = (float)time;
			
			return 
				Matrix.RotationZ(1.0f * t) *
				Matrix.Translation(0, 0, 35);
		}
	}
}
