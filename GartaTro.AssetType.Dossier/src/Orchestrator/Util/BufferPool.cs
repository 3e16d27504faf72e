// A pool of equal-sized byte buffers, so the dedup and compressibility samples of many files reuse a
// few large arrays instead of allocating each time.
using System.Collections.Concurrent;

namespace GartaTro.AssetType.Dossier.Orchestrator.Util
{
    public class BufferPool
    {
        private readonly ConcurrentBag<PooledBuffer> _free = new ConcurrentBag<PooledBuffer>();
        private readonly int _size;

        public BufferPool(int size)
        {
            _size = size;
        }

        /// <summary>
        /// A free buffer of the pool's size, or a new one when none is free.
        /// </summary>
        public PooledBuffer Get()
        {
            return _free.TryTake(out var buffer) ? buffer : new PooledBuffer(new byte[_size]);
        }

        public void Release(PooledBuffer buffer)
        {
            _free.Add(buffer);
        }
    }

    public class PooledBuffer
    {
        public PooledBuffer(byte[] buffer)
        {
            Buffer = buffer;
        }

        public byte[] Buffer { get; }
    }
}
