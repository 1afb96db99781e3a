using System;
using System.Diagnostics;
using System.IO;
using RocketEditor;
using Xunit;

namespace Jolt.Tests
{
    public class RocketClientTests
    {
        /// <summary>Updates the client by its timer, as each frame does, until the condition holds.</summary>
        private static bool UpdateUntil(JoltRocketClient client, Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < 5000)
            {
                client.Update(client.TimerDevice.Time);
                if (condition())
                {
                    return true;
                }
            }

            return false;
        }

        [Fact]
        public void EditorDrivesTheTimerAndItsSavedTracksPlayWithoutIt()
        {
            // 138 × 8 / 60 gives 18.4 rows per second, used below to turn rows into seconds.
            JoltRocketClient.RowsPerSecond = 138 * 8 / 60.0;
            var timer = new NaiveTimerDevice();
            try
            {
                using (var editor = new EditorServer())
                {
                    editor.Start();
                    using (var client = new JoltRocketClient { TimerDevice = timer }.Init(true))
                    {
                        Assert.Equal(0f, (float)client.Data.CameraA);
                        // Waiting here ensures the editor knows CameraA before keys are sent for
                        // it.
                        Assert.True(editor.WaitUntil(() => editor.Tracks.Count == 1));

                        editor.Execute("key CameraA 0 2.5 1");
                        editor.Execute("key CameraA 100 4.5");
                        editor.Execute("pause 1");
                        editor.Execute("row 50");
                        // Pausing stops the timer and row 50 moves it to 50 / 18.4 ≈ 2.717 s.
                        // CameraA is then halfway along the linear key from 2.5 to 4.5, giving
                        // 3.5.
                        Assert.True(UpdateUntil(client, () => !timer.IsPlaying && client.RowIndex == 50));
                        Assert.Equal(50 / JoltRocketClient.RowsPerSecond, timer.Time, 6);
                        Assert.Equal(3.5, (float)client.Data.CameraA, 3);

                        editor.Execute("pause 0");
                        Assert.True(UpdateUntil(client, () => timer.IsPlaying));
                        editor.Execute("save");
                        Assert.True(UpdateUntil(client, () => File.Exists("sync_CameraA.track")));
                    }
                }

                // Without the editor, Init(false) reads the saved file, so the same time gives 3.5
                // again, while NeverSaved, with no file, reads 0.
                using (var client = new JoltRocketClient { TimerDevice = timer }.Init(false))
                {
                    client.Update(50 / JoltRocketClient.RowsPerSecond);
                    Assert.Equal(3.5, (float)client.Data.CameraA, 3);
                    Assert.Equal(0f, (float)client.Data.NeverSaved);
                }
            }
            finally
            {
                // The track file sits in the working directory and is removed even on failure.
                File.Delete("sync_CameraA.track");
            }
        }
    }
}
