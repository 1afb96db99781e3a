/*
 * Renders the intro: a hill mesh drawn as sixteen instances, then up to three textured planes
 * chosen by the frow value. Init must run before Draw, since it compiles both effects and loads
 * the hill and the nine textures, registering each one with Disposer. Draw passes per-draw values
 * through the shared ShaderConstants, saving them into an effect before that effect's pass is
 * applied. Each plane takes its position and alpha from one of three rocket data slots, picked by
 * the plane's place in its group. View and Projection are left as identity after Draw returns.
 */
using System;
using System.Collections.Generic;
using SlimDX;
using SlimDX.D3DCompiler;
using SlimDX.DXGI;
using SlimDX.Direct3D11;
using D3D11 = SlimDX.Direct3D11;
using Jolt.Demo.DistortedMemories.Models;
using Effect = SlimDX.Direct3D11.Effect;

namespace Jolt.Demo.DistortedMemories.Scenes
{
	public class IntroScene: SceneBase
	{
		HillModel _hillModel;
		Effect _effect;
		Effect _planeEffect;
		Dictionary<string, TextureModel> _textureModels;


		/// <summary>
		/// Init replaces this dictionary, so Draw finds no texture keys until Init has run.
		/// </summary>
		public IntroScene()
		{
			_textureModels = new Dictionary<string, TextureModel>();
		}


		/// <summary>
		/// Returns this so creation and setup can be chained; the compiled shader bytecode is also
		/// handed to Disposer, alongside the effects built from it.
		/// </summary>
		public IntroScene Init()
		{

			_hillModel = (HillModel)Disposer.Add(new HillModel().Init());
			_effect = Disposer.Add(new Effect(Engine.Instance.Device, 
				Disposer.Add(Resources.CompileShader("hill.fx", null, "fx_5_0", ShaderFlags.PackMatrixRowMajor | ShaderFlags.EnableStrictness | ShaderFlags.OptimizationLevel3))));
			_planeEffect = Disposer.Add(new Effect(Engine.Instance.Device, 
				Disposer.Add(Resources.CompileShader("plane.fx", null, "fx_5_0", ShaderFlags.PackMatrixRowMajor | ShaderFlags.EnableStrictness | ShaderFlags.OptimizationLevel3))));

			// The keys are the exact strings Draw uses to look textures up and to pick each
			// plane's rocket slot.
			_textureModels = new Dictionary<string, TextureModel>
			{
				{"logo", (TextureModel)Disposer.Add(new TextureModel("logo.png").Init())},
				{"presents", (TextureModel)Disposer.Add(new TextureModel("presents.png").Init())},
				{"distorted memories", (TextureModel)Disposer.Add(new TextureModel("distorted memories.png").Init())},
				{"coding", (TextureModel)Disposer.Add(new TextureModel("coding.png").Init())},
				{"pixelmoth", (TextureModel)Disposer.Add(new TextureModel("pixelmoth.png").Init())},
				{"brightloop", (TextureModel)Disposer.Add(new TextureModel("brightloop.png").Init())},
				{"music", (TextureModel)Disposer.Add(new TextureModel("music.png").Init())},
				{"tonewright", (TextureModel)Disposer.Add(new TextureModel("tonewright.png").Init())},
				{"echovale", (TextureModel)Disposer.Add(new TextureModel("echovale.png").Init())}
			};

			return this;
		}


		/// <summary>
		/// dtime drives only the hill's world matrix, while frow picks the texture group and sets
		/// the planes' tilt.
		/// </summary>
		public void Draw(DeviceContext context, double dtime, float frow)
		{
			// HILL
			var hillModel = _hillModel;
			var effect = _effect;
			// The pass is applied after the constants are saved, so the hill draw gets them.
			var pass = effect.GetTechniqueByIndex(0).GetPassByIndex(0);

			ShaderConstants.World = hillModel.CreateWorldMatrix(dtime);
			ShaderConstants.Save(effect, true);
			pass.Apply(context);

			// The layout is built against the pass signature, so it must be fetched after the pass
			// is chosen.
			context.InputAssembler.InputLayout = hillModel.GetInputLayout(pass.Description.Signature);
			context.InputAssembler.PrimitiveTopology = PrimitiveTopology.TriangleList;
			context.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(hillModel.Buffer, hillModel.VertexSize, 0));
			// Sixteen instances of the whole vertex buffer, starting at vertex 0 and instance 0.
			context.DrawInstanced(hillModel.VertexCount, 16, 0, 0);

			// PLANE
			var planeEffect = _planeEffect;
			var planePass = planeEffect.GetTechniqueByIndex(0).GetPassByIndex(0);

			// With identity view and projection, each plane's world matrix alone places it.
			ShaderConstants.View = Matrix.Identity;
			ShaderConstants.Projection = Matrix.Identity;

			
			// Stays empty when frow is outside 128 to 512, so no plane is drawn; for example frow
			// 300 picks the second group.
			var textureModelParts = new string[0];
			if (128 <= frow && frow < 256)
			{
				textureModelParts = new [] { "logo", "presents", "distorted memories" };
			}
			else if (256 <= frow && frow < 387)
			{
				textureModelParts = new[] { "coding", "pixelmoth", "brightloop" };
			}
			else if (387 <= frow && frow < 512)
			{
				textureModelParts = new[] { "music", "tonewright", "echovale" };
			}

			foreach (var key in textureModelParts)
			{
				float x = 0f;
				float y = 0f;
				float alpha = 1f;

				// The first, second and third key of each group read slots 0, 1 and 2.
				switch (key)
				{
					case "logo":
					case "coding":
					case "music":
						x = Engine.Instance.Rocket.Data.X0;
						y = Engine.Instance.Rocket.Data.Y0;
						alpha = Engine.Instance.Rocket.Data.A0;
						break;

					case "presents":
					case "pixelmoth":
					case "tonewright":
						x = Engine.Instance.Rocket.Data.X1;
						y = Engine.Instance.Rocket.Data.Y1;
						alpha = Engine.Instance.Rocket.Data.A1;
						break;
					case "distorted memories":
					case "brightloop":
					case "echovale":
						x = Engine.Instance.Rocket.Data.X2;
						y = Engine.Instance.Rocket.Data.Y2;
						alpha = Engine.Instance.Rocket.Data.A2;
						break;
				}

				// The plane is moved first and then rotated about the origin; at frow 100, yaw is
				// 0.5·cos(−1) ≈ 0.27 and pitch is 0.5·sin(−1) ≈ −0.42.
				ShaderConstants.World = Matrix.Translation(x, y, 0)  
					* Matrix.RotationYawPitchRoll(0.5f * (float)Math.Cos(-0.01f*frow), 0.5f * (float)Math.Sin(-0.01f*frow), 0);
				ShaderConstants.Save(planeEffect, false);

				// Texture and alpha are set before Apply because Apply is what pushes effect
				// variables to the context.
				planeEffect.GetVariableByName("Texture0").AsResource().SetResource(_textureModels[key].TextureSRV);
				planeEffect.GetVariableByName("Alpha").AsScalar().Set(alpha);
				planePass.Apply(context);

				_textureModels[key].Draw(context, planePass);

			}

			// The second pass is applied even when no plane was drawn.
			planeEffect.GetTechniqueByIndex(0).GetPassByIndex(1).Apply(context);

		}
	}
}
