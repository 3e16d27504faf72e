// 32-bit MurmurHash3 (x86 variant), used for the dedup page hashes and the directory identity hashes
// of the file-system walk.
namespace GartaTro.AssetType.Dossier.Orchestrator.Utility
{
    public static class Murmur3_32
    {
        private const uint C1 = 0xcc9e2d51;
        private const uint C2 = 0x1b873593;

        /// <summary>
        /// Hashes len bytes of data starting at offset.
        /// </summary>
        public static uint Hash(byte[] data, int offset, int len, uint seed = 0)
        {
            uint h = seed;
            int blocks = len / 4;
            int i = offset;

            for (int b = 0; b < blocks; b++, i += 4)
            {
                uint k = (uint)(data[i] | data[i + 1] << 8 | data[i + 2] << 16 | data[i + 3] << 24);
                h ^= MixK(k);
                h = RotateLeft(h, 13);
                h = h * 5 + 0xe6546b64;
            }

            uint tail = 0;
            switch (len & 3)
            {
                case 3:
                    tail ^= (uint)data[i + 2] << 16;
                    goto case 2;
                case 2:
                    tail ^= (uint)data[i + 1] << 8;
                    goto case 1;
                case 1:
                    tail ^= data[i];
                    h ^= MixK(tail);
                    break;
            }

            return FMix(h ^ (uint)len);
        }

        /// <summary>
        /// Hashes three 32-bit values, the same as hashing their 12 little-endian bytes with seed 0.
        /// </summary>
        public static uint Hash(uint a, uint b, uint c)
        {
            uint h = 0;
            foreach (uint k in new[] { a, b, c })
            {
                h ^= MixK(k);
                h = RotateLeft(h, 13);
                h = h * 5 + 0xe6546b64;
            }

            return FMix(h ^ 12);
        }

        private static uint MixK(uint k)
        {
            k *= C1;
            k = RotateLeft(k, 15);
            return k * C2;
        }

        private static uint FMix(uint h)
        {
            h ^= h >> 16;
            h *= 0x85ebca6b;
            h ^= h >> 13;
            h *= 0xc2b2ae35;
            h ^= h >> 16;
            return h;
        }

        private static uint RotateLeft(uint x, int r)
        {
            return (x << r) | (x >> (32 - r));
        }
    }
}
