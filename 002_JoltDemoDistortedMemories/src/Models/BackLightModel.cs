/*
 * Builds 20 randomly placed wedge triangles, each from a centre vertex and two rim vertices that
 * carry radius, angle and speed. The world matrix stays identity, so the shader does all the
 * placing.
 */
using System.Linq;

namespace Jolt.Demo.DistortedMemories.Models
{
	public class BackLightModel : ModelBase<BackLightModel.Vertex>
	{
		/// <summary>
		/// Three sequential floats packed into 12 bytes, matching offsets 0, 4 and 8 in the input
		/// layout.
		/// </summary>
		[System.Runtime.InteropServices.StructLayout(
			System.Runtime.InteropServices.LayoutKind.Sequential, 
			Pack = 1)]
		public struct Vertex : IVertex
		{
			public float Radius;
			public float Angle;
			public float Speed;

			public Vertex(float radius, float angle, float speed)
			{
				Radius = radius;
				Angle = angle;
				Speed = speed;
			}
		}

		public override Vertex[] CreateVertices()
		{
			// A fixed seed gives the same wedges on every run.
			var random = new System.Random(1415926535);

			// Both rim vertices share radius 2 and one speed. The second angle exceeds the first
			// by r[1] radians, which sets the wedge width.
			return System.Linq.Enumerable.Range(0, 20)
				.Select(i => new[]
				{
					random.NextFloat(),
					random.NextFloat(),
					random.NextFloat(),
				})
				.SelectMany(r => new[]
				{
					new Vertex(0, 0, 0),
					new Vertex(2.0f, 2 * (float)System.Math.PI * r[0], 2 * (r[2] - 0.5f)),
					new Vertex(2.0f, 2 * (float)System.Math.PI * r[0] + r[1], 2 * (r[2] - 0.5f)),
				})
				.ToArray();
		}

		protected override SlimDX.Direct3D11.InputLayout CreateInputLayout(SlimDX.D3DCompiler.ShaderSignature signature)
		{
			return new SlimDX.Direct3D11.InputLayout(
				Engine.Instance.Device,
				signature,
				new[] 
				{ 
					new SlimDX.Direct3D11.InputElement("RADIUS", 0, SlimDX.DXGI.Format.R32_Float,    0, 0),
					new SlimDX.Direct3D11.InputElement("ANGLE",  0, SlimDX.DXGI.Format.R32_Float,    4, 0),
					new SlimDX.Direct3D11.InputElement("SPEED",  0, SlimDX.DXGI.Format.R32_Float,    8, 0),
				});
		}

		public override SlimDX.Matrix CreateWorldMatrix(double time)
		{
			return SlimDX.Matrix.Identity;
		}
	}
}
