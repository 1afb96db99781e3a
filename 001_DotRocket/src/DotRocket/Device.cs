using System;

namespace DotRocket
{
    /// <summary>
    /// A sync device: tracks by name, the link to the editor, and the editor's pause, row and
    /// is-playing requests, which are handed on to the handlers the device's user sets.
    /// </summary>
    public abstract class Device : IDisposable
    {
        public Action<bool> PauseHandler { get; set; }
        public Action<int> SetRowHandler { get; set; }
        public Func<bool> IsPlayingHandler { get; set; }

        public abstract Track GetTrack(string name);

        public abstract bool Connect(string host, ushort port);

        /// <summary>
        /// Exchanges rows and commands with the editor; false when the link does not hold.
        /// </summary>
        public abstract bool Update(int row);

        public abstract void Dispose();

        public void Pause(bool pause)
        {
            PauseHandler?.Invoke(pause);
        }

        public void SetRow(int row)
        {
            SetRowHandler?.Invoke(row);
        }

        public bool IsPlaying()
        {
            return IsPlayingHandler != null && IsPlayingHandler();
        }
    }
}
