using System;
using System.Linq;

namespace Jolt
{
    /// <summary>
    /// Keeps the startup dialog and the startup settings in step, both ways.
    /// </summary>
    public class StartupPresenter
    {
        private readonly StartupView _view;
        private readonly StartupSettings _settings;

        public StartupPresenter(StartupView view, StartupSettings settings)
        {
            _view = view;
            _settings = settings;

            view.Adapters.Items.AddRange(settings.Adapters.Select(adapter => adapter.Description.Description).ToArray());
            view.FullScreen.Checked = settings.FullScreen;
            view.UseAudio.Checked = settings.UseAudio;
            view.RocketDebugMode.Checked = settings.RocketDebugMode;
            view.DeviceDebugMode.Checked = settings.DeviceDebugMode;
            settings.AdapterChanged += (sender, args) => ShowAdapter();
            view.Adapters.SelectedIndexChanged += (sender, args) =>
            {
                if (settings.Adapters[view.Adapters.SelectedIndex] != settings.Adapter)
                {
                    settings.SelectAdapter(view.Adapters.SelectedIndex);
                }
            };
            // A list being refilled passes through no choice (-1), which changes nothing.
            view.Modes.SelectedIndexChanged += (sender, args) =>
            {
                if (view.Modes.SelectedIndex >= 0)
                {
                    settings.Mode = settings.Modes[view.Modes.SelectedIndex];
                }
            };
            view.MultiSampling.SelectedIndexChanged += (sender, args) =>
            {
                if (view.MultiSampling.SelectedIndex >= 0)
                {
                    settings.MultiSampleCount = settings.MultiSampleCounts[view.MultiSampling.SelectedIndex];
                    settings.MultiSampleQuality = 0;
                }
            };
            view.FullScreen.CheckedChanged += (sender, args) => settings.FullScreen = view.FullScreen.Checked;
            view.UseAudio.CheckedChanged += (sender, args) => settings.UseAudio = view.UseAudio.Checked;
            view.RocketDebugMode.CheckedChanged += (sender, args) => settings.RocketDebugMode = view.RocketDebugMode.Checked;
            view.DeviceDebugMode.CheckedChanged += (sender, args) => settings.DeviceDebugMode = view.DeviceDebugMode.Checked;
        }

        /// <summary>
        /// Shows the chosen adapter, its modes and its multisample counts, with the settings'
        /// choices chosen.
        /// </summary>
        private void ShowAdapter()
        {
            _view.Adapters.SelectedIndex = Array.IndexOf(_settings.Adapters, _settings.Adapter);

            var mode = _settings.Mode;
            _view.Modes.Items.Clear();
            _view.Modes.Items.AddRange(_settings.Modes
                .Select(m => string.Format("{0} x {1}, {2} Hz", m.Width, m.Height, m.RefreshRate.Numerator / Math.Max(1, m.RefreshRate.Denominator)))
                .ToArray());
            _view.Modes.SelectedIndex = Array.IndexOf(_settings.Modes, mode);

            var count = _settings.MultiSampleCount;
            _view.MultiSampling.Items.Clear();
            _view.MultiSampling.Items.AddRange(_settings.MultiSampleCounts.Select(c => c == 1 ? "None" : c + "x").ToArray());
            _view.MultiSampling.SelectedIndex = Array.IndexOf(_settings.MultiSampleCounts, count);
        }
    }
}
