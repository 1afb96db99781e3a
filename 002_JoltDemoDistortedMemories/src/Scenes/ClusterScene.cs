/*
 * Renders the same line-list model twice per call, shifted one unit right and one unit left, and
 * tints each copy by its own rocket channel. Constants are rewritten and the pass is reapplied
 * inside the loop, and pass 1 is applied once after both draws.
 */
using System;
using SlimDX.Direct3D11;
using SlimDX;
using SlimDX.D3DCompiler;
using Jolt.Demo.DistortedMemories.Models;

namespace Jolt.Demo.DistortedMemories.Scenes
{
	public class ClusterScene : SceneBase
	{
		const float _dampen = 0.4f;

		private BroccoliModel _broccoliModel;
		private Effect _effect;

		private Color4[] _colors;

		public ClusterScene()
		{
			_colors =
				new[]
				{
					new Color4(2.0f / 256, 18.0f / 256, 0.228125f),
					new Color4(0.259375f, 0.1734375f, 2.0f / 256),
				};
		}

		public ClusterScene Init()
		{
			_broccoliModel = (BroccoliModel)Disposer.Add(new BroccoliModel().Init());
			_effect = Disposer.Add(new Effect(Engine.Instance.Device, Disposer.Add(Resources.CompileShader("cluster2.fx"))));
			return this;
		}

		public void Draw(DeviceContext context, double beat)
		{
			var offsets = new[] { Matrix.Translation(1, 0, 0), Matrix.Translation(-1, 0, 0), };

			// Scales beat by 60/138, so beat 138 gives time 60.
			float time = (float)(60 * beat / 138);

			var model = _broccoliModel;

			for (int channel = 0; channel < 2; ++channel)
			{
				// Reads "Blink0" on the first pass and "Blink1" on the second; a value of 0
				// multiplies that channel's colour down to black.
				float value = Engine.Instance.Rocket.GetValue("Blink" + channel);
				var p = _effect.GetTechniqueByIndex(0).GetPassByIndex(0);

				context.InputAssembler.InputLayout = model.GetInputLayout(p.Description.Signature);
				context.InputAssembler.PrimitiveTopology = PrimitiveTopology.LineList;
				context.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(model.Buffer, model.VertexSize, 0));

				// Channel 0 gets the +1 x offset and channel 1 gets -1, both applied after the
				// model's own world matrix.
				ShaderConstants.World = model.CreateWorldMatrix(time) * offsets[channel];
				ShaderConstants.Colors[0] = value * _colors[channel];
				ShaderConstants.Save(_effect);
				p.Apply(context);

				context.Draw(model.VertexCount, 0);
			}

			var p2 = _effect.GetTechniqueByIndex(0).GetPassByIndex(1);
			p2.Apply(context);
		}
	}
}
