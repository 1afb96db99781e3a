using System.Threading.Tasks;
using RocketEditor;
using SlimDX.Windows;
using Xunit;

namespace Jolt.Tests
{
    using Demo = Jolt.Demo.DistortedMemories.Demo;

    public class DemoTests
    {
        [Fact]
        public async Task EditorDrivesTheDemoThroughEveryRowRangeToItsEnd()
        {
            var settings = new StartupSettings { FullScreen = false, UseAudio = false, RocketDebugMode = true };
            settings.SelectAdapter(0);
            Engine.Instance = new Engine { Settings = settings };

            // A row in each scene's range and in each part of a scene that changes with the row.
            var rows = new[] { 0, 130, 260, 400, 1200, 1700, 1750, 2130, 2200, 2600, 2700, 2760, 2900, 3030, 3080, 3140, 3250, 3750, 4300 };
            using (var editor = new EditorServer())
            {
                editor.Start();
                // The driver runs on the thread pool because Run holds this thread until the demo
                // exits.
                var driver = Task.Run(() =>
                {
                    Assert.True(editor.WaitUntil(() => editor.IsConnected, 30000));
                    foreach (var row in rows)
                    {
                        editor.Execute("row " + row);
                        // The demo keeps playing after a jump, so any reported row up to 39 past
                        // the target counts; for 1200 that is 1200 to 1239.
                        Assert.True(editor.WaitUntil(() => row <= editor.LastRow && editor.LastRow < row + 40, 30000), "row " + row);
                    }

                    editor.Execute("row 4736");
                });

                using (var form = new RenderForm("Jolt - Distorted Memories"))
                using (var disposer = new Disposer())
                using (var demo = new Demo { RenderForm = form })
                {
                    demo.Run(disposer);
                }

                await driver;
                // 0x1280 is 4736, the row sent last.
                Assert.Equal(0x1280, editor.LastRow);
            }
        }
    }
}
