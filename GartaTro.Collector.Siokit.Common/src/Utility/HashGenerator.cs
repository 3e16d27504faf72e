using System;
using System.Security.Cryptography;

namespace GartaTro.Collector.Siokit.Common.Utility
{
    /// <summary>
    /// HMAC-SHA256 over bytes fed in pieces.
    /// </summary>
    public class HmacGenerator : IDisposable
    {
        private readonly IncrementalHash _hash;

        public HmacGenerator(byte[] key)
        {
            _hash = IncrementalHash.CreateHMAC(HashAlgorithmName.SHA256, key);
        }

        public void HashBytes(byte[] buffer, int offset, int count) => _hash.AppendData(buffer, offset, count);
        public byte[] GetFinalHash() => _hash.GetHashAndReset();
        public void Dispose() => _hash.Dispose();
    }

    /// <summary>
    /// SHA-256 over bytes fed in pieces.
    /// </summary>
    public class Sha256Generator : IDisposable
    {
        private readonly IncrementalHash _hash = IncrementalHash.CreateHash(HashAlgorithmName.SHA256);

        public void HashBytes(byte[] buffer, int offset, int count) => _hash.AppendData(buffer, offset, count);
        public byte[] GetFinalHash() => _hash.GetHashAndReset();
        public void Dispose() => _hash.Dispose();
    }
}
