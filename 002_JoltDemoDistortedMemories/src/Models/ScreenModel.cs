/*
 * Supplies a full-screen quad as two triangles in clip space. Texture coordinates run from 0,0 at
 * the top left to 1,1 at the bottom right.
 */
using System;
using SlimDX;
using SlimDX.D3DCompiler;
using SlimDX.Direct3D11;
using Buffer = SlimDX.Direct3D11.Buffer;
using System.Runtime.InteropServices;

namespace Jolt.Demo.DistortedMemories.Models
{
	public class ScreenModel : ModelBase<ScreenModel.Vertex>
	{
		protected override InputLayout CreateInputLayout(ShaderSignature signature)
		{
			return new InputLayout
				(
					Engine.Instance.Device,
					signature,
					new[]
						{
							new InputElement("POSITION", 0, SlimDX.DXGI.Format.R32G32B32A32_Float, 0, 0),
							new InputElement("TEXCOORD", 0, SlimDX.DXGI.Format.R32G32_Float,     16, 0),
							new InputElement("COLOR",    0, SlimDX.DXGI.Format.R32G32B32A32_Float, 24, 0),
						}
				);
		}
		
		public override Vertex[] CreateVertices()
		{
			// Positions already span -1 to 1 with w set to 1, so they cover the screen without any
			// transform.
			return new Vertex[]
				{
					new Vertex { Position = new Vector4(-1,  1, 0, 1), Texcoord = new Vector2(0, 0) },
					new Vertex { Position = new Vector4( 1,  1, 0, 1), Texcoord = new Vector2(1, 0) },
						new Vertex { Position = new Vector4(-1, -1, 0, 1), Texcoord = new Vector2(0, 1) },
					new Vertex { Position = new Vector4(-1, -1, 0, 1), Texcoord = new Vector2(0, 1) },
						new Vertex { Position = new Vector4( 1,  1, 0, 1), Texcoord = new Vector2(1, 0) },
					new Vertex { Position = new Vector4( 1, -1, 0, 1), Texcoord = new Vector2(1, 1) },
				};
		}

		/// <summary>
		/// Packed to 24 bytes, with Position at offset 0 and Texcoord at offset 16. These are the
		/// offsets that the POSITION and TEXCOORD input elements read.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct Vertex : IVertex
		{
			public Vector4 Position;
			public Vector2 Texcoord;
		}
	}
}
