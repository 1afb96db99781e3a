// A plain stand-in for the BASS audio library's .NET wrapper (Un4seen.Bass), written for this
// project: it plays no sound, and keeps a play clock for each stream it opens, which advances
// with real time while the stream plays, stops while it is paused, and can be set.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Un4seen.Bass
{
    [Flags]
    public enum BASSInit
    {
        BASS_DEVICE_DEFAULT = 0,
    }

    [Flags]
    public enum BASSFlag
    {
        BASS_DEFAULT = 0,
    }

    public enum BASSActive
    {
        BASS_ACTIVE_PLAYING = 1,
        BASS_ACTIVE_PAUSED = 3,
    }

    public static class Bass
    {
        // Positions are in bytes of 44.1 kHz, 16-bit stereo sound, as BASS gives them.
        private const double BytesPerSecond = 44100 * 2 * 2;

        private class Channel
        {
            public readonly Stopwatch Clock = new Stopwatch();
            public double Start;
        }

        private static readonly Dictionary<int, Channel> Channels = new Dictionary<int, Channel>();
        private static int _lastHandle;

        public static bool BASS_Init(int device, int freq, BASSInit flags, IntPtr win)
        {
            return true;
        }

        public static bool BASS_Free()
        {
            return true;
        }

        public static int BASS_StreamCreateFile(IntPtr memory, long offset, long length, BASSFlag flags)
        {
            Channels.Add(++_lastHandle, new Channel());
            return _lastHandle;
        }

        public static bool BASS_StreamFree(int handle)
        {
            return Channels.Remove(handle);
        }

        public static bool BASS_ChannelPlay(int handle, bool restart)
        {
            var channel = Channels[handle];
            if (restart)
            {
                channel.Start = 0;
                channel.Clock.Reset();
            }

            channel.Clock.Start();
            return true;
        }

        public static bool BASS_ChannelPause(int handle)
        {
            Channels[handle].Clock.Stop();
            return true;
        }

        public static BASSActive BASS_ChannelIsActive(int handle)
        {
            return Channels[handle].Clock.IsRunning ? BASSActive.BASS_ACTIVE_PLAYING : BASSActive.BASS_ACTIVE_PAUSED;
        }

        public static long BASS_ChannelGetPosition(int handle)
        {
            var channel = Channels[handle];
            return (long)((channel.Start + channel.Clock.Elapsed.TotalSeconds) * BytesPerSecond);
        }

        public static bool BASS_ChannelSetPosition(int handle, double seconds)
        {
            var channel = Channels[handle];
            channel.Start = seconds;
            if (channel.Clock.IsRunning)
            {
                channel.Clock.Restart();
            }
            else
            {
                channel.Clock.Reset();
            }

            return true;
        }

        public static double BASS_ChannelBytes2Seconds(int handle, long position)
        {
            return position / BytesPerSecond;
        }
    }
}
