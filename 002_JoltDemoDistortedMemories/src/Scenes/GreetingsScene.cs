/*
 * Renders the 2D overlay from MiniDemo as a texture on a grid model each frame. Init creates the
 * bitmap, model, compiled shader and effect, and registers each with the scene's Disposer, which
 * hands back the object it is given. Disposing the scene therefore releases them all, and Draw
 * must follow Init.
 */
namespace Jolt.Demo.DistortedMemories.Scenes
{
    public class GreetingsScene : SceneBase
    {
        #region Fields
        JoltBitmap _bitmap;
        Models.GridModel _model;
        SlimDX.Direct3D11.Effect _effect;
        #endregion

        public GreetingsScene()
        {
        }

        public GreetingsScene Init()
        {
            _bitmap = Disposer.Add(new JoltBitmap(128, 128));
            _model = (Models.GridModel)Disposer.Add(new Models.GridModel().Init());
            _effect = Disposer.Add(new SlimDX.Direct3D11.Effect(Engine.Instance.Device,
                Disposer.Add(Resources.CompileShader("grid.fx", null, "fx_5_0",
                    SlimDX.D3DCompiler.ShaderFlags.EnableStrictness | SlimDX.D3DCompiler.ShaderFlags.OptimizationLevel3,
                    SlimDX.D3DCompiler.EffectFlags.None, null))));

            return this;
        }

        public void Draw(SlimDX.Direct3D11.DeviceContext context, double dtime, float frow)
        {
            MiniDemo.Draw(frow, _bitmap);

            // A new texture and view are built from the freshly painted bitmap on every call, and
            // both are disposed once the draw has been issued.
            using (var texture = _bitmap.CreateTexture())
            using (var textureview = new SlimDX.Direct3D11.ShaderResourceView(Engine.Instance.Device, texture))
            {
                var model = _model;
                var effect = _effect;
                var technique = effect.GetTechniqueByIndex(0);
                var pass = technique.GetPassByIndex(0);

                // Resource and constants are set before the pass is applied, which commits them.
                effect.GetVariableByName("Texture0").AsResource().SetResource(textureview);

                ShaderConstants.World = model.CreateWorldMatrix(dtime);
                ShaderConstants.Save(effect, autoProject: true);
                pass.Apply(context);

                // The input layout is fetched for this pass's signature, and all of the model's
                // vertices are drawn as a triangle list from slot 0.
                context.InputAssembler.InputLayout = model.GetInputLayout(pass.Description.Signature);
                context.InputAssembler.PrimitiveTopology = SlimDX.Direct3D11.PrimitiveTopology.TriangleList;
                context.InputAssembler.SetVertexBuffers(0, new SlimDX.Direct3D11.VertexBufferBinding(model.Buffer, model.VertexSize, 0));

                context.Draw(model.VertexCount, 0);
            }
        }
    }
}
