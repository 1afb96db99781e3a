/*
 * Draws a blink tunnel by advancing the model from a rocket value, turning its state into a new
 * texture each frame, and rendering it as one triangle list with the effect's first pass. Init
 * must run before Draw, because it loads the model and compiles the shader that Draw uses.
 */
using System;
using SlimDX.Direct3D11;
using SlimDX;
using SlimDX.D3DCompiler;
using Jolt.Demo.DistortedMemories.Models;

namespace Jolt.Demo.DistortedMemories.Scenes
{
	public class BlinkTunnelScene : SceneBase
	{
		private BlinkModel _model;
		private Effect _effect;

		public BlinkTunnelScene Init()
		{
			_model = (BlinkModel)Disposer.Add(new BlinkModel().Init());
			_effect = Disposer.Add(new Effect(Engine.Instance.Device, Disposer.Add(Resources.CompileShader("blinkTunnel.fx"))));
			return this;
		}

		public void Draw(DeviceContext context, DepthBuffer depthBuffer, Disposer frameDisposer, dynamic rocket, double dtime, int rowIndex)
		{
			var e = _effect;
			// Below row 2176 the model is not updated, so it keeps whatever state it last had.
			if (2176 <= rowIndex) _model.Update((float)rocket.Blink);
			// The texture and its view are made anew on every call and go to frameDisposer, not to
			// the scene's Disposer.
			var texture = frameDisposer.Add(_model.CreateTexture());
			var textureRV = frameDisposer.Add(new ShaderResourceView(Engine.Instance.Device, texture));
			var model = _model;

			var p = e.GetTechniqueByIndex(0).GetPassByIndex(0);

			e.GetVariableByName("Texture0").AsResource().SetResource(textureRV);

			ShaderConstants.World = model.CreateWorldMatrix(dtime);
			// The constants are saved before Apply so that the pass uses this frame's world
			// matrix.
			ShaderConstants.Save(e);

			p.Apply(context);

			context.InputAssembler.InputLayout = model.GetInputLayout(p.Description.Signature);
			context.OutputMerger.DepthStencilState = depthBuffer.State;
			context.InputAssembler.PrimitiveTopology = PrimitiveTopology.TriangleList;
			context.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(model.Buffer, model.VertexSize, 0));

			context.Draw(model.VertexCount, 0);

			// Pass 1 is applied after the draw to reset state that pass 0 set before the next
			// scene draws.
			var p2 = e.GetTechniqueByIndex(0).GetPassByIndex(1);
			p2.Apply(context);
		}
	}
}
