using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Collector.Siokit.Common.Utility
{
    /// <summary>
    /// AES-256-CBC with PKCS7 padding and a fresh random key and IV, the cipher the IOKIT 2 reader
    /// decrypts. The output stream is left open when encryption is finalized.
    /// </summary>
    public class AesEncryptor : IDisposable
    {
        private readonly Aes _aes;
        private CryptoStream _cryptoStream;

        public AesEncryptor()
        {
            _aes = Aes.Create();
            _aes.KeySize = 256;
            _aes.Mode = CipherMode.CBC;
            _aes.Padding = PaddingMode.PKCS7;
            _aes.GenerateKey();
            _aes.GenerateIV();
        }

        public byte[] GetKey()
        {
            return _aes.Key;
        }

        public byte[] GetIV()
        {
            return _aes.IV;
        }

        public void PrepareCryptoStream(Stream outputStream)
        {
            _cryptoStream = new CryptoStream(outputStream, _aes.CreateEncryptor(), CryptoStreamMode.Write, leaveOpen: true);
        }

        public Task EncryptToStreamAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            return _cryptoStream.WriteAsync(buffer, offset, count, cancellationToken);
        }

        public void FinalizeEncryptionToStream()
        {
            _cryptoStream.FlushFinalBlock();
        }

        public void Dispose()
        {
            _cryptoStream?.Dispose();
            _aes.Dispose();
        }
    }
}
