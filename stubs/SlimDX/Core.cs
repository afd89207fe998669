// Stand-in for SlimDX's core objects (SlimDX is Windows-only and not served here).
using System;
using System.IO;

namespace SlimDX
{
    public class ComObject : IDisposable
    {
        public bool Disposed { get; private set; }

        public void Dispose()
        {
            Disposed = true;
        }
    }

    // A real in-memory stream of a fixed size, as SlimDX's is.
    public class DataStream : MemoryStream
    {
        public DataStream(long sizeInBytes, bool canRead, bool canWrite)
            : base(new byte[sizeInBytes], 0, (int)sizeInBytes, canWrite, true)
        {
        }

        public void WriteRange<T>(T[] data) where T : struct
        {
            byte[] bytes = new byte[System.Buffer.ByteLength(data)];
            System.Buffer.BlockCopy(data, 0, bytes, 0, bytes.Length);
            Write(bytes, 0, bytes.Length);
        }
    }
}
