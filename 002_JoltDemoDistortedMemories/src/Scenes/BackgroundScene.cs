/*
 * Draws a background model with the first pass of background.fx, with a world matrix that follows
 * the beat value. Init must run before Draw, because it creates the model and compiles the effect
 * and registers both with the disposer.
 */
using System;
using Jolt.Demo.DistortedMemories.Models;
using SlimDX;
using SlimDX.Direct3D11;
using SlimDX.D3DCompiler;

namespace Jolt.Demo.DistortedMemories.Scenes
{
	public class BackgroundScene : SceneBase
	{
		private BackgroundModel _model;

		private Effect _effect;

		public BackgroundScene()
		{
			
		}

		public BackgroundScene Init()
		{
			_model = Disposer.Add(new BackgroundModel().Init()) as BackgroundModel;
			_effect = Disposer.Add(new Effect(Engine.Instance.Device, Disposer.Add(Resources.CompileShader("background.fx"))));

			return this;
		}

		public void Draw(SlimDX.Direct3D11.DeviceContext context, double beat)
		{
			var pass = _effect.GetTechniqueByIndex(0).GetPassByIndex(0);

			// The layout is built from the pass signature, so the model's vertex format must match
			// the shader's input.
			context.InputAssembler.InputLayout = _model.GetInputLayout(pass.Description.Signature);
			context.InputAssembler.PrimitiveTopology = PrimitiveTopology.TriangleList;

			context.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(_model.Buffer, _model.VertexSize, 0));

			ShaderConstants.World = _model.CreateWorldMatrix(beat);
			ShaderConstants.Save(_effect, true);

			pass.Apply(context);
			context.Draw(_model.VertexCount, 0);

			// The second pass, applied after drawing, restores state for the next scene.
			var postPass = _effect.GetTechniqueByIndex(0).GetPassByIndex(1);
			postPass.Apply(context);	
		}
	}
}
