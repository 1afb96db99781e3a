using System;
using SlimDX.Direct3D11;
using SlimDX.DXGI;
using Device = SlimDX.Direct3D11.Device;

namespace Jolt
{
    /// <summary>
    /// What the running demo shares: the startup settings, the device, the screen, the clock and
    /// the sync tracks.
    /// </summary>
    public class Engine : IDisposable
    {
        public static Engine Instance { get; set; } = new Engine();

        public StartupSettings Settings { get; set; }
        public Device Device { get; set; }
        public SwapChain SwapChain { get; set; }
        public RenderTargetView ScreenRenderTarget { get; set; }
        public IAudioDevice AudioDevice { get; set; }
        public ITimerDevice TimerDevice { get; set; }
        public JoltRocketClient Rocket { get; set; }

        /// <summary>
        /// Shows the frame drawn last.
        /// </summary>
        public void Present()
        {
            SwapChain.Present(0, PresentFlags.None);
        }

        public void Dispose()
        {
            Rocket?.Dispose();
            AudioDevice?.Dispose();
            ScreenRenderTarget?.Dispose();
            SwapChain?.Dispose();
            Device?.Dispose();
            Settings?.Dispose();
        }
    }
}
