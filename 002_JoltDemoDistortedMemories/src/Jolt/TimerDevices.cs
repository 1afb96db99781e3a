using System;
using System.Diagnostics;
using System.IO;

namespace Jolt
{
    /// <summary>
    /// The clock the demo plays by, in seconds.
    /// </summary>
    public interface ITimerDevice
    {
        double Time { get; set; }
        bool IsPlaying { get; }
        void Pause();
        void Resume();
    }

    /// <summary>
    /// A clock that also plays the music it keeps time with.
    /// </summary>
    public interface IAudioDevice : ITimerDevice, IDisposable
    {
        double PlayPosition { set; }
        void Init();
        void Load(Stream stream);
        void StartPlaying();
    }

    /// <summary>
    /// A plain clock: it runs from when it is made until it is paused.
    /// </summary>
    public class NaiveTimerDevice : ITimerDevice
    {
        private readonly Stopwatch _stopwatch = Stopwatch.StartNew();
        private double _start;

        public double Time
        {
            get { return _start + _stopwatch.Elapsed.TotalSeconds; }
            set
            {
                _start = value;
                if (_stopwatch.IsRunning)
                {
                    _stopwatch.Restart();
                }
                else
                {
                    _stopwatch.Reset();
                }
            }
        }

        public bool IsPlaying
        {
            get { return _stopwatch.IsRunning; }
        }

        public void Pause()
        {
            _stopwatch.Stop();
        }

        public void Resume()
        {
            _stopwatch.Start();
        }
    }

    /// <summary>
    /// An audio device that plays nothing yet keeps time as the naive clock does.
    /// </summary>
    public class SilentAudioDevice : NaiveTimerDevice, IAudioDevice
    {
        public double PlayPosition
        {
            set { Time = value; }
        }

        public void Init()
        {
        }

        public void Load(Stream stream)
        {
        }

        public void StartPlaying()
        {
            Resume();
        }

        public void Dispose()
        {
        }
    }
}
