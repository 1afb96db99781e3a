/*
 * Draws a tunnel of up to six circle meshes that share one effect, with the circle's world matrix
 * and the rocket rotation set before each draw. Init must run first to build the circles and
 * compile the effect. Callers write CirclePositions, and Draw reads them each frame. rowIndex
 * decides which circles appear.
 */
using System;
using SlimDX;
using SlimDX.D3DCompiler;
using SlimDX.DXGI;
using SlimDX.Direct3D11;
using D3D11 = SlimDX.Direct3D11;
using Jolt.Demo.DistortedMemories.Models;
using Effect = SlimDX.Direct3D11.Effect;

namespace Jolt.Demo.DistortedMemories.Scenes
{
	public class RingTunnelScene: SceneBase
	{
		Effect _circleEffect;

		/// <summary>
		/// Index 0 is built with argument 30 and indices 1 to 5 with argument 10; indices match
		/// CirclePositions.
		/// </summary>
		IModel[] _models;

		public Vector3[] CirclePositions { get; private set; }

		public RingTunnelScene()
		{
			// Entry 0 is never read, because circle 0 always uses the identity matrix.
			CirclePositions = new Vector3[6];
		}


		public RingTunnelScene Init()
		{
			_models = new []
			{
				Disposer.Add(new CircleModel(30).Init()),
				Disposer.Add(new CircleModel(10).Init()),
				Disposer.Add(new CircleModel(10).Init()),
				Disposer.Add(new CircleModel(10).Init()),
				Disposer.Add(new CircleModel(10).Init()),
				Disposer.Add(new CircleModel(10).Init()),
			};
			_circleEffect = Disposer.Add(new Effect(Engine.Instance.Device, 
				Disposer.Add(Resources.CompileShader("circle2.fx", null, "fx_5_0", ShaderFlags.PackMatrixRowMajor | ShaderFlags.EnableStrictness | ShaderFlags.OptimizationLevel3))));

			return this;
		}


		/// <summary>
		/// rocket is dynamic, so Rotation is resolved at run time and fails there if it is missing.
		/// </summary>
		public void Draw(DeviceContext context, int rowIndex, dynamic rocket)
		{
			// RING
			var worlds = new[]
				{
					Matrix.Identity,
					Matrix.Translation(CirclePositions[1]),
					Matrix.Translation(CirclePositions[2]),
					Matrix.Translation(CirclePositions[3]),
					Matrix.Translation(CirclePositions[4]),
                    Matrix.Translation(CirclePositions[5]),
				};

			for (int i = 0; i < 6; i++)
			{
				// At row 1600 only circles 0 and 1 are drawn, at row 1700 all six are drawn, and
				// at row 1800 circles 1 to 5 are drawn.
				if (rowIndex > 1664 || i <= 1)
				{
					if (rowIndex > 1740 && i == 0)
						continue;
					
					var circleModel = _models[i];
				        var effect = _circleEffect;
				        var pass = effect.GetTechniqueByIndex(0).GetPassByIndex(0);

				        effect.GetVariableByName("Rotation").AsScalar().Set(rocket.Rotation);

				        ShaderConstants.World = worlds[i];
				        // Must come before pass.Apply so that this circle's world matrix is in the
				        // applied constants.
				        ShaderConstants.Save(effect, true);

				        pass.Apply(context);
						context.InputAssembler.PrimitiveTopology = PrimitiveTopology.TriangleList;
						context.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(circleModel.Buffer, circleModel.VertexSize, 0));
						context.InputAssembler.InputLayout = circleModel.GetInputLayout(pass.Description.Signature);
						context.Draw(circleModel.VertexCount, 0);
				}
			}

		}
	}
}
