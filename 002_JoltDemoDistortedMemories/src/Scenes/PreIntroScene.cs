/*
 * Draws the preintro.png texture with preintrotext.fx. Identity world, view and projection
 * matrices mean the model's positions are used directly as clip-space coordinates. Init must run
 * before Draw.
 */
using Jolt.Demo.DistortedMemories.Models;
using Jolt.Demo.DistortedMemories;
using SlimDX;
using SlimDX.Direct3D11;
using SlimDX.D3DCompiler;

namespace Jolt.Demo.DistortedMemories.Scenes
{
	public class PreIntroScene : SceneBase
	{
		private TextureModel _textModel;
		private Effect _textEffect;

		public PreIntroScene()
		{
		}

		public PreIntroScene Init()
		{
			_textModel = Disposer.Add(new TextureModel("preintro.png").Init()) as TextureModel;
			_textEffect = Disposer.Add(new Effect(Engine.Instance.Device, Disposer.Add(Resources.CompileShader("preintrotext.fx"))));

			return this;
		}

		public void Draw(SlimDX.Direct3D11.DeviceContext context)
		{
			var effect = _textEffect;
			var model = _textModel;

			ShaderConstants.World = Matrix.Identity;
			ShaderConstants.View = Matrix.Identity;
			ShaderConstants.Projection = Matrix.Identity;
			ShaderConstants.Save(effect, false);

			var pass = effect.GetTechniqueByIndex(0).GetPassByIndex(0);
			// The texture is bound before pass 0 is applied, because applying the pass is what
			// pushes effect variables to the context.
			effect.GetVariableByName("Texture0").AsResource().SetResource(model.TextureSRV);
			pass.Apply(context);

			model.Draw(context, pass);

			var postPass = effect.GetTechniqueByIndex(0).GetPassByIndex(1);
			postPass.Apply(context);
		}
	}
}
