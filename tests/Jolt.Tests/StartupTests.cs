/*
 * Tests the startup dialog. The presenter must mirror StartupSettings into the view and copy each
 * control change back, and the dialog must return OK or Cancel from its accept and cancel buttons.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Jolt.Tests
{
    public class StartupTests
    {
        [Fact]
        public void PresenterShowsSettingsAndCarriesChoicesBack()
        {
            using (var view = new StartupView())
            {
                var settings = new StartupSettings();
                // The presenter is only constructed, not kept. Selecting adapter 0 after it exists
                // must show up in the view's adapter and mode lists.
                new StartupPresenter(view, settings);
                settings.SelectAdapter(0);

                Assert.Equal(0, view.Adapters.SelectedIndex);
                Assert.Equal(settings.Modes.Length, view.Modes.Items.Count);
                // The chosen mode must be the largest by pixel count and must be the one selected
                // in the list.
                Assert.Equal(settings.Modes.Max(m => m.Width * m.Height), settings.Mode.Width * settings.Mode.Height);
                Assert.Equal(System.Array.IndexOf(settings.Modes, settings.Mode), view.Modes.SelectedIndex);
                Assert.Equal("None", view.MultiSampling.SelectedItem);
                Assert.True(view.FullScreen.Checked && view.UseAudio.Checked);
                Assert.False(view.RocketDebugMode.Checked || view.DeviceDebugMode.Checked);

                // Each control change must reach the settings directly, with no accept step; "4x"
                // becomes a sample count of 4 with quality 0.
                view.Modes.SelectedIndex = 0;
                view.MultiSampling.SelectedItem = "4x";
                view.FullScreen.Checked = false;
                view.UseAudio.Checked = false;
                view.RocketDebugMode.Checked = true;
                view.DeviceDebugMode.Checked = true;

                Assert.Equal(settings.Modes[0], settings.Mode);
                Assert.Equal(4, settings.MultiSampleCount);
                Assert.Equal(0, settings.MultiSampleQuality);
                Assert.False(settings.FullScreen || settings.UseAudio);
                Assert.True(settings.RocketDebugMode && settings.DeviceDebugMode);
            }
        }

        [Theory]
        [InlineData(true, DialogResult.OK)]
        [InlineData(false, DialogResult.Cancel)]
        public void DialogAnswersOkOrCancel(bool accept, DialogResult expected)
        {
            using (var view = new StartupView())
            {
                // Clicking the chosen button as soon as the form is shown closes the modal dialog,
                // so ShowDialog returns without user input.
                view.Shown += (sender, args) => ((Button)(accept ? view.AcceptButton : view.CancelButton)).PerformClick();

                Assert.Equal(expected, view.ShowDialog());
            }
        }
    }
}
