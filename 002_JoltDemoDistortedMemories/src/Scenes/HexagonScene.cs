/*
 * Draws the hexagon model. Each call updates the model from the fractional row and rocket X0,
 * builds a new texture from that state, and renders it as a triangle list. Init must run first so
 * that the model and the compiled effect exist.
 */
using System;
using SlimDX;
using SlimDX.Direct3D11;
using SlimDX.D3DCompiler;
using Jolt.Demo.DistortedMemories.Models;

namespace Jolt.Demo.DistortedMemories.Scenes
{
	public class HexagonScene : SceneBase
	{
		private Effect _effect;

		/// <summary>
		/// The property is public and settable, so code outside the scene can reach or replace the
		/// model that Init creates.
		/// </summary>
		public HexagonModel HexagonModel { get; set; }

		public HexagonScene()
		{
		}

		public HexagonScene Init()
		{
			HexagonModel = (HexagonModel)Disposer.Add(new HexagonModel().Init());
			_effect = Disposer.Add(new Effect(Engine.Instance.Device, Disposer.Add(Resources.CompileShader("hexagon.fx"))));
			
			return this;
		}

		public void Draw(DeviceContext context, Disposer frameDisposer, double dtime, float frow, dynamic rocket)
		{
			var m = HexagonModel;
			var e = _effect;

			var p = e.GetTechniqueByIndex(0).GetPassByIndex(0);

			// Update runs before CreateTexture so the texture reflects this frame's row and X0.
			m.Update(frow, (float)rocket.X0);

			var texture = frameDisposer.Add(m.CreateTexture());
			var textureRV = frameDisposer.Add(new ShaderResourceView(Engine.Instance.Device, texture));

			e.GetVariableByName("Texture0").AsResource().SetResource(textureRV);

			ShaderConstants.World = m.CreateWorldMatrix(dtime);
			ShaderConstants.Save(e);

			p.Apply(context);

			context.InputAssembler.InputLayout = HexagonModel.GetInputLayout(p.Description.Signature);
			context.InputAssembler.PrimitiveTopology = PrimitiveTopology.TriangleList;
			context.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(m.Buffer, m.VertexSize, 0));

			context.Draw(m.VertexCount, 0);
		}
	}
}
