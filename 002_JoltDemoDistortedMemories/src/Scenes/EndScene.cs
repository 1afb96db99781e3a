/*
 * Draws the closing screen: a backlight model first, then a tall text texture that lerp moves
 * vertically. Each effect's pass 0 is applied before its draw and its pass 1 right after it. For
 * the text, the shared View and Projection constants are overwritten with identity, so the text is
 * placed by its World translation alone. Init must be called before Draw.
 */
using System;
using System.Linq;
using SlimDX;
using SlimDX.Direct3D11;
using Jolt.Demo.DistortedMemories.Models;

namespace Jolt.Demo.DistortedMemories.Scenes
{
	public class EndScene : SceneBase
	{
		private BackLightModel _backLightModel;
		private TextureModel _textModel;

		private Effect _backLightEffect;
		private Effect _textEffect;

		public EndScene()
		{
		}

		public EndScene Init()
		{
			_backLightModel = (BackLightModel)Disposer.Add(new BackLightModel().Init());
			// The lines are joined with CRLF into one string, passed with 1920 and 3000 to
			// TextureModel; empty entries give blank lines between sections.
			_textModel = (TextureModel)Disposer.Add(new TextureModel(1920, 3000, String.Join("\r\n", new[]
			{
				"THE END",
				"",
				"You have just seen",
				"Distorted Memories",
				"by Quartzline",
				"Released at Revision 2012",
				"",
				"In an attempt to spread the scene spirit",
				"all SOURCE CODE will be available for download at quartzline.example",
				"",
				"Quartzline are currently looking for new members, ",
				"if you're interested mail us at members@quartzline.example",
				"",
				"Special thanks to Vector/Pixelfold for being in 100% control of the SlimDX dependencies",
				"",
				"...and a big hug to the organizers of Revision",
				"",
				"Thanks for watching - hope to see you again!",
				"enjoy the coffee ;-)",
				"",
			})).Init());
			_backLightEffect = Disposer.Add(new Effect(Engine.Instance.Device, Disposer.Add(Resources.CompileShader("backlight.fx"))));
			_textEffect = Disposer.Add(new Effect(Engine.Instance.Device, Disposer.Add(Resources.CompileShader("endtext.fx"))));
			return this;
		}

		public void Draw(DeviceContext context, double lerp)
		{
			var e2 = _backLightEffect;

			var p2 = e2.GetTechniqueByIndex(0).GetPassByIndex(0);

			// The backlight's world matrix is also driven by lerp, so both parts move with the
			// same value.
			ShaderConstants.World = _backLightModel.CreateWorldMatrix(lerp);
			ShaderConstants.Save(e2);

			p2.Apply(context);

			context.InputAssembler.InputLayout = _backLightModel.GetInputLayout(p2.Description.Signature);
			context.InputAssembler.PrimitiveTopology = PrimitiveTopology.TriangleList;
			context.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(_backLightModel.Buffer, _backLightModel.VertexSize, 0));

			context.Draw(_backLightModel.VertexCount, 0);
			e2.GetTechniqueByIndex(0).GetPassByIndex(1).Apply(context);

			var e = _textEffect;
			var m = _textModel;

			// The y translation is 5*lerp-2: lerp 0 puts the text at -2, lerp 0.5 at 0.5 and lerp
			// 1 at 3.
			ShaderConstants.World = Matrix.Translation(0, 5 * (float)lerp - 2, 0);
			ShaderConstants.View = Matrix.Identity;
			ShaderConstants.Projection = Matrix.Identity;
			// Saved with autoProject false, so the identity projection set above is kept.
			ShaderConstants.Save(e, autoProject: false);

			var p = e.GetTechniqueByIndex(0).GetPassByIndex(0);

			// The view comes from the text model itself and is not created per frame, unlike the
			// textures of the other scenes.
			e.GetVariableByName("Texture0").AsResource().SetResource(m.TextureSRV);

			p.Apply(context);

			m.Draw(context, p);

			e.GetTechniqueByIndex(0).GetPassByIndex(1).Apply(context);
		}
	}
}
