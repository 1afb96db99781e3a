// A plain stand-in for the Rocket sync editor: a TCP server that takes one demo at a time, shows the
// tracks and rows the demo sends and sends it key, delete, row, pause and save commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace RocketEditor
{
    /// <summary>
    /// Listens on 127.0.0.1, serves one demo connection at a time (the next one after the previous
    /// closed) and turns command lines into editor commands for the connected demo.
    /// </summary>
    public sealed class EditorServer : IDisposable
    {
        public const int DefaultPort = 1338;
        public const string Usage = "commands: key <track> <row> <value> [<interpolation 0-3>] | "
            + "delete <track> <row> | row <n> | pause 0|1 | save   (track: number or name)";

        const string ClientGreeting = "hello, synctracker!", ServerGreeting = "hello, demo!";
        const byte SetKey = 0, DeleteKey = 1, GetTrack = 2, SetRow = 3, Pause = 4, SaveTracks = 5;

        readonly TcpListener listener;
        readonly TextWriter log;
        readonly object gate = new object();
        readonly List<string> tracks = new List<string>();
        TcpClient client;
        Thread thread;
        int? lastRow;
        volatile bool stopped;

        /// <param name="port">Port to listen on; 0 picks a free one (see <see cref="Port"/>).</param>
        /// <param name="log">Where the tracks, rows and messages are printed; none when null.</param>
        public EditorServer(int port = DefaultPort, TextWriter log = null)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            this.log = log ?? TextWriter.Null;
        }

        /// <summary>The port listened on, once started.</summary>
        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        /// <summary>Whether a demo is connected (its greeting done).</summary>
        public bool IsConnected { get { lock (gate) return client != null; } }

        /// <summary>The track names the current demo asked for, in order: index = track number.</summary>
        public IReadOnlyList<string> Tracks { get { lock (gate) return tracks.ToArray(); } }

        /// <summary>The last row the current demo sent, null when none yet.</summary>
        public int? LastRow { get { lock (gate) return lastRow; } }

        /// <summary>Starts listening and serving demos on a background thread.</summary>
        public void Start()
        {
            listener.Start();
            thread = new Thread(AcceptLoop) { IsBackground = true, Name = "RocketEditor" };
            thread.Start();
        }

        /// <summary>Waits until the condition holds (it is checked again whenever the demo sends
        /// something); false when the timeout passes first.</summary>
        public bool WaitUntil(Func<bool> condition, int timeoutMilliseconds = 5000)
        {
            DateTime deadline = DateTime.UtcNow.AddMilliseconds(timeoutMilliseconds);
            lock (gate)
            {
                while (!condition())
                {
                    TimeSpan left = deadline - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero)
                        return false;
                    Monitor.Wait(gate, left);
                }
                return true;
            }
        }

        /// <summary>Parses one command line and sends it to the demo; false (with a message) for a
        /// bad line or when no demo is connected.</summary>
        public bool Execute(string line)
        {
            string[] words = (line ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return false;
            lock (gate)
            {
                string error;
                byte[] message = Parse(words, out error);
                if (message == null)
                {
                    log.WriteLine(error ?? Usage);
                    return false;
                }
                if (client == null)
                {
                    log.WriteLine("no demo connected");
                    return false;
                }
                try
                {
                    client.GetStream().Write(message, 0, message.Length);
                    return true;
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException)
                {
                    log.WriteLine("send failed: " + e.Message);
                    return false;
                }
            }
        }

        public void Dispose()
        {
            stopped = true;
            listener.Stop();
            lock (gate)
                Drop(client);
            thread?.Join(2000);
        }

        byte[] Parse(string[] w, out string error)
        {
            error = null;
            int track, row;
            switch (w[0])
            {
                case "key":
                    float value;
                    byte interpolation = 0;
                    if ((w.Length != 4 && w.Length != 5) || !ParseTrack(w[1], out track, out error)
                        || !ParseRow(w[2], out row)
                        || !float.TryParse(w[3], NumberStyles.Float, CultureInfo.InvariantCulture, out value)
                        || (w.Length == 5 && (!byte.TryParse(w[4], NumberStyles.None, CultureInfo.InvariantCulture, out interpolation) || interpolation > 3)))
                        return null;
                    return Message(SetKey, new[] { track, row, BitConverter.ToInt32(BitConverter.GetBytes(value), 0) }, interpolation);
                case "delete":
                    if (w.Length != 3 || !ParseTrack(w[1], out track, out error) || !ParseRow(w[2], out row))
                        return null;
                    return Message(DeleteKey, new[] { track, row });
                case "row":
                    return w.Length == 2 && ParseRow(w[1], out row) ? Message(SetRow, new[] { row }) : null;
                case "pause":
                    return w.Length == 2 && (w[1] == "0" || w[1] == "1")
                        ? Message(Pause, new int[0], (byte)(w[1] == "1" ? 1 : 0)) : null;
                case "save":
                    return w.Length == 1 ? Message(SaveTracks, new int[0]) : null;
                default:
                    return null;
            }
        }

        bool ParseTrack(string word, out int track, out string error)
        {
            error = null;
            track = tracks.IndexOf(word);
            if (track >= 0 || (ParseRow(word, out track) && track < tracks.Count))
                return true;
            error = "unknown track " + word + " (known: " + string.Join(", ", tracks) + ")";
            return false;
        }

        static bool ParseRow(string word, out int row)
        {
            return int.TryParse(word, NumberStyles.None, CultureInfo.InvariantCulture, out row);
        }

        static byte[] Message(byte command, int[] words, params byte[] tail)
        {
            var message = new List<byte> { command };
            foreach (int v in words)
                message.AddRange(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v });
            message.AddRange(tail);
            return message.ToArray();
        }

        void AcceptLoop()
        {
            try
            {
                while (!stopped)
                    Serve(listener.AcceptTcpClient());
            }
            catch (Exception e)
            {
                if (!stopped)
                    log.WriteLine("editor stopped: " + e.Message);
            }
        }

        void Serve(TcpClient demo)
        {
            try
            {
                demo.NoDelay = true;
                NetworkStream stream = demo.GetStream();
                if (Encoding.ASCII.GetString(ReadExactly(stream, ClientGreeting.Length)) != ClientGreeting)
                {
                    log.WriteLine("not a demo: bad greeting");
                    return;
                }
                lock (gate)
                {
                    if (stopped)
                        return;
                    tracks.Clear();
                    lastRow = null;
                    byte[] greeting = Encoding.ASCII.GetBytes(ServerGreeting);
                    stream.Write(greeting, 0, greeting.Length);
                    client = demo;
                    Monitor.PulseAll(gate);
                }
                log.WriteLine("demo connected");
                for (int command; (command = stream.ReadByte()) >= 0;)
                {
                    // Only the name is recorded here. The Rocket editor also answers this request
                    // by sending the keys the track already holds, but this stub keeps no keys, so
                    // a track stays empty in the demo until key commands are typed.
                    if (command == GetTrack)
                    {
                        string name = Encoding.UTF8.GetString(ReadExactly(stream, ReadInt(stream)));
                        int number;
                        lock (gate)
                        {
                            tracks.Add(name);
                            number = tracks.Count - 1;
                            Monitor.PulseAll(gate);
                        }
                        log.WriteLine("track " + number + ": " + name);
                    }
                    else if (command == SetRow)
                    {
                        int row = ReadInt(stream);
                        lock (gate)
                        {
                            lastRow = row;
                            Monitor.PulseAll(gate);
                        }
                        log.WriteLine("row " + row);
                    }
                    else
                    {
                        log.WriteLine("unknown command " + command + " from the demo");
                        break;
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is SocketException)
            {
            }
            finally
            {
                lock (gate)
                {
                    Drop(demo);
                    Monitor.PulseAll(gate);
                }
            }
        }

        void Drop(TcpClient demo)
        {
            if (demo == null)
                return;
            if (demo == client)
            {
                client = null;
                log.WriteLine("demo disconnected");
            }
            try { demo.Client.Shutdown(SocketShutdown.Both); } catch (Exception e) when (e is SocketException || e is ObjectDisposedException) { }
            demo.Close();
        }

        static int ReadInt(Stream stream)
        {
            byte[] b = ReadExactly(stream, 4);
            return (b[0] << 24) | (b[1] << 16) | (b[2] << 8) | b[3];
        }

        static byte[] ReadExactly(Stream stream, int count)
        {
            if (count < 0 || count > 1 << 20)
                throw new IOException("bad length " + count);
            var buffer = new byte[count];
            for (int read = 0, n; read < count; read += n)
                if ((n = stream.Read(buffer, read, count - read)) <= 0)
                    throw new EndOfStreamException();
            return buffer;
        }
    }
}
