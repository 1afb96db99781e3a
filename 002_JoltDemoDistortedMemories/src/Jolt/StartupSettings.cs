using System;
using System.Linq;
using SlimDX.Direct3D11;
using SlimDX.DXGI;
using Device = SlimDX.Direct3D11.Device;

namespace Jolt
{
    /// <summary>
    /// What the demo starts with: the adapter and what it offers, and the user's choices.
    /// </summary>
    public class StartupSettings : IDisposable
    {
        public StartupSettings()
        {
            Factory = new Factory();
            Adapters = Enumerable.Range(0, Factory.GetAdapterCount()).Select(Factory.GetAdapter).ToArray();
            FeatureLevel = FeatureLevel.Level_11_0;
            FullScreen = true;
            UseAudio = true;
        }

        /// <summary>
        /// Raised when another adapter is chosen, with its own modes and multisample counts.
        /// </summary>
        public event EventHandler AdapterChanged;

        public Factory Factory { get; private set; }
        public Adapter[] Adapters { get; private set; }
        public Adapter Adapter { get; private set; }
        public FeatureLevel FeatureLevel { get; private set; }
        public ModeDescription[] Modes { get; private set; }
        public ModeDescription Mode { get; set; }
        public int[] MultiSampleCounts { get; private set; }
        public int MultiSampleCount { get; set; }
        public int MultiSampleQuality { get; set; }
        public bool FullScreen { get; set; }
        public bool UseAudio { get; set; }
        public bool RocketDebugMode { get; set; }
        public bool DeviceDebugMode { get; set; }

        /// <summary>
        /// Chooses the adapter, its largest display mode and no multisampling.
        /// </summary>
        public void SelectAdapter(int index)
        {
            Adapter = Adapters[index];
            using (var output = Adapter.GetOutput(0))
            {
                Modes = output.GetDisplayModeList(Format.R8G8B8A8_UNorm, DisplayModeEnumerationFlags.None).ToArray();
            }

            Mode = Modes.OrderBy(mode => mode.Width * mode.Height).Last();
            using (var device = new Device(Adapter, DeviceCreationFlags.None, FeatureLevel))
            {
                MultiSampleCounts = Enumerable.Range(1, 32)
                    .Where(count => device.CheckMultisampleQualityLevels(Format.R8G8B8A8_UNorm, count) > 0)
                    .ToArray();
            }

            MultiSampleCount = 1;
            MultiSampleQuality = 0;
            AdapterChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            foreach (var adapter in Adapters)
            {
                adapter.Dispose();
            }

            Factory.Dispose();
        }
    }
}
