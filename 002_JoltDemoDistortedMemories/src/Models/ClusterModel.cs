/*
 * Produces a point cloud from a random walk in spherical coordinates, then spins it about X and Z
 * while moving it 35 units along Z. The input layout describes only a four-float position.
 */
using System.Linq;

namespace Jolt.Demo.DistortedMemories.Models
{
	public class ClusterModel : ModelBase<PVertex>
	{
		public override PVertex[] CreateVertices()
		{
            int count = 10000;
            var random = new System.Random(1415926535);

            var vertices = new PVertex[count];

            float defaultLength = 1, lon = 0, lat = 0, length = 0;
            for (int i = 0; i < count; ++i)
            {
                // Longitude, latitude and radius offset each drift by small random steps, so
                // neighbouring points stay close and form a continuous strand.
                lon += 0.1f * (random.NextFloat() - 0.5f);
                lat += 0.1f * (random.NextFloat() - 0.5f);
                length += 0.1f * (random.NextFloat() - 0.5f);
                // Multiplying by 0.99 each step pulls the offset back toward zero, which keeps the
                // radius near 1.
                length *= 0.99f;

                defaultLength = 1 + length;

                // http://en.wikipedia.org/wiki/Spherical_coordinate_system#Cartesian_coordinates
                vertices[i].Position = new SlimDX.Vector4
                {
                    X = (float)(defaultLength * System.Math.Cos(lon) * System.Math.Sin(lat)),
                    Y = (float)(defaultLength * System.Math.Sin(lon) * System.Math.Sin(lat)),
                    Z = (float)(defaultLength * System.Math.Cos(lat)), 
                    W = 1,
                };
            }

            // Concatenating the array with itself yields 20000 vertices, and the second 10000
            // repeat the first.
            return vertices.Concat(vertices).ToArray();
		}

		protected override SlimDX.Direct3D11.InputLayout CreateInputLayout(SlimDX.D3DCompiler.ShaderSignature signature)
		{
			return new SlimDX.Direct3D11.InputLayout(
				Engine.Instance.Device,
				signature,
				new[] 
				{ 
					new SlimDX.Direct3D11.InputElement(
						"POSITION", 
						0,
						SlimDX.DXGI.Format.R32G32B32A32_Float, 
						0, 
						0),
				});
		}

        public override SlimDX.Matrix CreateWorldMatrix(double time)
		{
            float t = (float)time;

			// Applied left to right: scale by 3, rotate about X and then Z by angles that grow
			// with time, then translate 35 units along Z.
			return SlimDX.Matrix.Scaling(3, 3, 3)
                * SlimDX.Matrix.RotationX(0.1f * t)
                * SlimDX.Matrix.RotationZ(1 * t)
                * SlimDX.Matrix.Translation(0, 0, 35);
		}
	}
}
