using System;
using System.IO;
using System.Runtime.InteropServices;
using Un4seen.Bass;

namespace Jolt
{
    /// <summary>
    /// Plays the loaded music with BASS; its time is the playing stream's position.
    /// </summary>
    public class BassAudioDevice : IAudioDevice
    {
        private GCHandle _music;
        private int _stream;

        public void Init()
        {
            Bass.BASS_Init(-1, 44100, BASSInit.BASS_DEVICE_DEFAULT, IntPtr.Zero);
        }

        /// <summary>
        /// The music stays in memory, pinned, for as long as BASS plays it.
        /// </summary>
        public void Load(Stream stream)
        {
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                var music = memory.ToArray();
                _music = GCHandle.Alloc(music, GCHandleType.Pinned);
                _stream = Bass.BASS_StreamCreateFile(_music.AddrOfPinnedObject(), 0, music.Length, BASSFlag.BASS_DEFAULT);
            }
        }

        public double PlayPosition
        {
            set { Bass.BASS_ChannelSetPosition(_stream, value); }
        }

        public double Time
        {
            get { return Bass.BASS_ChannelBytes2Seconds(_stream, Bass.BASS_ChannelGetPosition(_stream)); }
            set { PlayPosition = value; }
        }

        public bool IsPlaying
        {
            get { return Bass.BASS_ChannelIsActive(_stream) == BASSActive.BASS_ACTIVE_PLAYING; }
        }

        public void StartPlaying()
        {
            Bass.BASS_ChannelPlay(_stream, false);
        }

        public void Pause()
        {
            Bass.BASS_ChannelPause(_stream);
        }

        public void Resume()
        {
            Bass.BASS_ChannelPlay(_stream, false);
        }

        public void Dispose()
        {
            Bass.BASS_StreamFree(_stream);
            Bass.BASS_Free();
            if (_music.IsAllocated)
            {
                _music.Free();
            }
        }
    }
}
