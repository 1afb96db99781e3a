using System;
using System.Dynamic;
using DotRocket;

namespace Jolt
{
    /// <summary>
    /// The demo's sync tracks: in debug mode edited live in the sync editor, which also pauses
    /// and moves the clock; otherwise read from the files the editor saved.
    /// </summary>
    public class JoltRocketClient : IDisposable
    {
        private ClientDevice _device;
        private bool _debugMode;
        private float _row;

        public static double RowsPerSecond { get; set; }

        public static float ConvertTimeToRow(double seconds)
        {
            return (float)(seconds * RowsPerSecond);
        }

        public ITimerDevice TimerDevice { get; set; }

        public int RowIndex { get; private set; }

        /// <summary>
        /// Any member read on it is the value of the track of that name.
        /// </summary>
        public dynamic Data { get; private set; }

        public JoltRocketClient Init(bool debugMode)
        {
            _debugMode = debugMode;
            _device = new ClientDevice("sync");
            Data = new TrackValues(this);
            if (debugMode)
            {
                _device.PauseHandler = pause =>
                {
                    if (pause)
                    {
                        TimerDevice.Pause();
                    }
                    else
                    {
                        TimerDevice.Resume();
                    }
                };
                _device.SetRowHandler = row => TimerDevice.Time = row / RowsPerSecond;
                _device.IsPlayingHandler = () => TimerDevice.IsPlaying;
                if (!_device.Connect("localhost", 1338))
                {
                    throw new InvalidOperationException("No sync editor answers on localhost, port 1338.");
                }
            }

            return this;
        }

        public void Update(double seconds)
        {
            _row = ConvertTimeToRow(seconds);
            RowIndex = (int)Math.Floor(_row);
            if (_debugMode)
            {
                _device.Update(RowIndex);
            }
        }

        public float GetValue(string name)
        {
            return _device.GetTrack(name).GetValue(_row);
        }

        public void Dispose()
        {
            _device.Dispose();
        }

        private class TrackValues : DynamicObject
        {
            private readonly JoltRocketClient _client;

            public TrackValues(JoltRocketClient client)
            {
                _client = client;
            }

            public override bool TryGetMember(GetMemberBinder binder, out object result)
            {
                result = _client.GetValue(binder.Name);
                return true;
            }
        }
    }
}
