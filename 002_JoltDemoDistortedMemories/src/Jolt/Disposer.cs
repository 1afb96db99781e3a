using System;
using System.Collections.Generic;

namespace Jolt
{
    /// <summary>
    /// Keeps what is added to it and disposes all of it at once, the last added first, then
    /// forgets it, so one disposer can be emptied again and again.
    /// </summary>
    public class Disposer : IDisposable
    {
        private readonly List<IDisposable> _items = new List<IDisposable>();

        public T Add<T>(T item) where T : IDisposable
        {
            _items.Add(item);
            return item;
        }

        public void DisposeAll()
        {
            for (var i = _items.Count - 1; i >= 0; i--)
            {
                _items[i].Dispose();
            }

            _items.Clear();
        }

        public void Dispose()
        {
            DisposeAll();
        }
    }
}
