/*
 * Supplies no vertices and a fixed placement 22 units along Z at any time. Asking it for an input
 * layout throws NotSupportedException.
 */
using System;
using SlimDX;
using SlimDX.Direct3D11;
using SlimDX.D3DCompiler;

namespace Jolt.Demo.DistortedMemories.Models
{
	public class CubeFieldModel : ModelBase<PVertex>
	{
		public override Matrix CreateWorldMatrix(double dtime)
		{
			return Matrix.Translation(0, 0, 22);
		}

		public override PVertex[] CreateVertices()
		{
			return new PVertex[0];
		}

		protected override InputLayout CreateInputLayout(ShaderSignature signature)
		{
			throw new NotSupportedException();
		}
	}
}
