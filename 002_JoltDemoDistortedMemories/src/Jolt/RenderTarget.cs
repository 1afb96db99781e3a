using System;
using SlimDX;
using SlimDX.Direct3D11;
using SlimDX.DXGI;

namespace Jolt
{
    /// <summary>
    /// An offscreen texture to draw into and to read from in a later pass.
    /// </summary>
    public class RenderTarget : IDisposable
    {
        private Texture2D _texture;

        public RenderTarget(int width, int height, int sampleCount, int sampleQuality)
        {
            var device = Engine.Instance.Device;
            Width = width;
            Height = height;
            _texture = new Texture2D(device, new Texture2DDescription
            {
                Width = width,
                Height = height,
                MipLevels = 1,
                ArraySize = 1,
                Format = Format.R8G8B8A8_UNorm,
                SampleDescription = new SampleDescription(sampleCount, sampleQuality),
                Usage = ResourceUsage.Default,
                BindFlags = BindFlags.RenderTarget | BindFlags.ShaderResource,
                CpuAccessFlags = CpuAccessFlags.None,
                OptionFlags = ResourceOptionFlags.None
            });
            RenderTargetView = new RenderTargetView(device, _texture);
            ShaderResourceView = new ShaderResourceView(device, _texture);
            Viewport = new Viewport(0, 0, width, height);
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
        public RenderTargetView RenderTargetView { get; private set; }
        public ShaderResourceView ShaderResourceView { get; private set; }
        public Viewport Viewport { get; private set; }

        public void Clear(DeviceContext context, Color4 color)
        {
            context.ClearRenderTargetView(RenderTargetView, color);
        }

        public void Dispose()
        {
            ShaderResourceView.Dispose();
            RenderTargetView.Dispose();
            _texture.Dispose();
        }
    }
}
