// A stand-in for SlimDX written for this project: the math is real, Direct3D a plain stand-in.
// These are the shared pieces of namespace SlimDX: the disposable base and the data containers.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace SlimDX
{
    /// <summary>
    /// Base of every stand-in Direct3D object; there is nothing to release.
    /// </summary>
    public abstract class ComObject : IDisposable
    {
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A stream over a copy of the bytes of an array of blittable structs.
    /// </summary>
    public class DataStream : MemoryStream
    {
        private readonly bool _canRead;

        public DataStream(Array userBuffer, bool canRead, bool canWrite)
            : base(ToBytes(userBuffer), canWrite)
        {
            _canRead = canRead;
        }

        public override bool CanRead => _canRead && base.CanRead;

        public override int Read(byte[] buffer, int offset, int count) => _canRead ? base.Read(buffer, offset, count) : throw new NotSupportedException();

        public override int ReadByte() => _canRead ? base.ReadByte() : throw new NotSupportedException();

        private static byte[] ToBytes(Array array)
        {
            var bytes = new byte[Marshal.SizeOf(array.GetType().GetElementType()) * array.Length];
            var handle = GCHandle.Alloc(array, GCHandleType.Pinned);
            try
            {
                Marshal.Copy(handle.AddrOfPinnedObject(), bytes, 0, bytes.Length);
            }
            finally
            {
                handle.Free();
            }

            return bytes;
        }
    }

    public class DataRectangle
    {
        public DataRectangle(int pitch, DataStream data)
        {
            Pitch = pitch;
            Data = data;
        }

        public int Pitch { get; }
        public DataStream Data { get; }
    }
}
