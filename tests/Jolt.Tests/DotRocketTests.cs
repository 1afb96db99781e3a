/*
 * Runs a DotRocket ClientDevice against an in-process editor server on a free local port. The
 * tests cover connecting and the track requests it sends, key commands and interpolation between
 * keys, and pause and row commands reaching the handlers. They also cover rows sent back while
 * playing, saving and offline reading of track files, and failure when no editor listens or the
 * link drops. Each test gets a fresh editor and device from the constructor, and Dispose closes
 * both.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DotRocket;
using RocketEditor;
using Xunit;

namespace Jolt.Tests
{
    /// <summary>DotRocket with the replacement librocket.so, talking to the editor stand-in.</summary>
    public class DotRocketTests : IDisposable
    {
        readonly int port = FreePort();
        readonly EditorServer editor;
        readonly ClientDevice device;
        /// <summary>
        /// A unique name per instance keeps the saved track files, which are named after it, apart
        /// from those of other runs.
        /// </summary>
        readonly string deviceName = "test" + Guid.NewGuid().ToString("N");

        public DotRocketTests()
        {
            editor = new EditorServer(port);
            editor.Start();
            device = new ClientDevice(deviceName);
        }

        public void Dispose()
        {
            device.Dispose();
            editor.Dispose();
        }

        /// <summary>
        /// Binding to port 0 lets the system pick an unused port, which is read back and released
        /// for the editor to take.
        /// </summary>
        static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int free = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return free;
        }

        /// <summary>
        /// Polls every 2 ms for up to 5 seconds and returns false if the condition never held.
        /// </summary>
        static bool Eventually(Func<bool> condition)
        {
            for (DateTime end = DateTime.UtcNow.AddSeconds(5); DateTime.UtcNow < end; Thread.Sleep(2))
                if (condition())
                    return true;
            return false;
        }

        /// <summary>Calls Update (where the device reads editor commands) until done holds.</summary>
        bool Pump(Func<bool> done) => Eventually(() => device.Update(0) && done());

        /// <summary>
        /// The editor must accept each command, and a failing line is named in the assertion
        /// message.
        /// </summary>
        void Send(params string[] lines)
        {
            foreach (string line in lines)
                Assert.True(editor.Execute(line), line);
        }

        /// <summary>
        /// Getting the tracks after connecting makes the device request each one. Waiting on the
        /// editor's count ensures they all arrived before any key is sent for them; with no names
        /// it only waits for a count of zero.
        /// </summary>
        void ConnectWithTracks(params string[] names)
        {
            Assert.True(device.Connect("localhost", (ushort)port));
            foreach (string name in names)
                device.GetTrack(name);
            Assert.True(editor.WaitUntil(() => editor.Tracks.Count == names.Length));
        }

        [Fact]
        public void Connect_AsksForEachDistinctTrackOnce_InOrder()
        {
            Track a = device.GetTrack("a"); // made before connecting: asked again on connect
            Assert.True(device.Connect("localhost", (ushort)port));
            device.GetTrack("b");
            Assert.Same(a, device.GetTrack("a"));
            device.GetTrack("c");

            Assert.True(editor.WaitUntil(() => editor.Tracks.Count == 3));
            Assert.Equal(new[] { "a", "b", "c" }, editor.Tracks);
        }

        [Fact]
        public void SetKey_Interpolations_Ends_And_DeleteKey()
        {
            ConnectWithTracks("x");
            Track x = device.GetTrack("x");
            // The last number picks the interpolation, 0 step to 3 ramp as the assertions below
            // read them. "key 0" names the track by index, since x is the only one.
            Send("key x 10 7", "key x 10 1 0", "key 0 20 3 1", "key x 30 5 2", "key x 40 9 3", "key x 50 2");
            // Keys are read only inside Update, so the device is pumped until the key sent last, 2
            // at row 50, shows up.
            Assert.True(Pump(() => x.GetValue(50) == 2f));

            Assert.Equal(1f, x.GetValue(15), 4);      // step (the second key at row 10 replaced the first)
            Assert.Equal(4f, x.GetValue(25), 4);      // linear 3 -> 5, t = 0.5
            Assert.Equal(5.625f, x.GetValue(32.5), 4); // smooth 5 -> 9, t = 0.25 -> 0.15625
            Assert.Equal(7.25f, x.GetValue(45), 4);   // ramp 9 -> 2, t = 0.5 -> 0.25
            Assert.Equal(1f, x.GetValue(0), 4);       // before the first key
            Assert.Equal(2f, x.GetValue(60), 4);      // after the last key

            Send("delete x 50");
            // With the row 50 key gone, the key at row 40 is last, so its 9 holds beyond it.
            Assert.True(Pump(() => x.GetValue(60) == 9f));
        }

        [Fact]
        public void EditorRowAndPause_ReachHandlers_AndPlayingRowsReachEditor()
        {
            bool? paused = null;
            int row = -1;
            bool playing = false;
            device.PauseHandler = p => paused = p;
            device.SetRowHandler = r => row = r;
            device.IsPlayingHandler = () => playing;
            ConnectWithTracks();

            Send("pause 1", "row 77");
            Assert.True(Pump(() => paused == true && row == 77));
            Send("pause 0");
            Assert.True(Pump(() => paused == false));

            // Once the playing handler answers true, each Update sends its row argument to the
            // editor, which keeps it as LastRow.
            playing = true;
            Assert.True(device.Update(123));
            Assert.True(editor.WaitUntil(() => editor.LastRow == 123));
            Assert.True(device.Update(124));
            Assert.True(editor.WaitUntil(() => editor.LastRow == 124));
        }

        [Fact]
        public void SaveTracks_WritesFiles_ThatAnUnconnectedDeviceReads()
        {
            string[] files = { deviceName + "_p.track", deviceName + "_q.track" };
            try
            {
                ConnectWithTracks("p", "q");
                // p runs linearly from 1.5 at row 0 to 2.5 at row 10; q has a single key of -3 at
                // row 4.
                Send("key p 0 1.5 1", "key p 10 2.5", "key q 4 -3", "save");
                Assert.True(Pump(() => File.Exists(files[0]) && File.Exists(files[1])));

                // A second device with the same name never connects and reads its tracks from
                // those files. It gets 2 halfway along p, 2.5 past p's end, and -3 before q's only
                // key.
                using (var offline = new ClientDevice(deviceName))
                {
                    Assert.Equal(2f, offline.GetTrack("p").GetValue(5), 4);
                    Assert.Equal(2.5f, offline.GetTrack("p").GetValue(99), 4);
                    Assert.Equal(-3f, offline.GetTrack("q").GetValue(0), 4);
                    offline.Dispose(); // and once more at the end of using
                }
            }
            finally
            {
                // The files are removed even when an assertion fails, so reruns start without
                // them.
                foreach (string file in files)
                    File.Delete(file);
            }
        }

        [Fact]
        public void Connect_Fails_WhenNothingListens_AndUpdateFails_WhenTheLinkIsLost()
        {
            // The freshly released port has nothing listening, so the connect fails, and Update
            // without a link reports false too.
            Assert.False(device.Connect("localhost", (ushort)FreePort()));
            Assert.False(device.Update(0));

            Assert.True(device.Connect("localhost", (ushort)port));
            Assert.True(device.Update(0));
            // Disposing the editor drops the link. Update can still succeed for a while, so it is
            // polled until it fails.
            editor.Dispose();
            Assert.True(Eventually(() => !device.Update(0)));
        }
    }
}
