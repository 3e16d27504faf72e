/*
 * Creates cryptographic primitives: random bytes, .NET symmetric transforms, BouncyCastle
 * asymmetric ciphers and an HMAC, X.509 certificates and RSA providers. Keys and certificates come
 * in as SecureString.
 */
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Macs;

namespace GartaTro.SyvoVel.Infrastructure
{
    public interface ICryptoFactory
    {
        byte[] GetRandomByteArray(int size);
        /// <summary>
        /// The encryption and decryption transforms both default to a blocksSize of 256.
        /// </summary>
        ICryptoTransform GetSymmetricEncryptionTransform(byte[] aesKey, byte[] iv, int blocksSize = 256);
        ICryptoTransform GetSymmetricDecryptionTransform(byte[] aesKey, byte[] iv, int blocksSize = 256);
        IAsymmetricBlockCipher GetAsymmetricEncryptionCypher(SecureString securePublicKey);
        IAsymmetricBlockCipher GetAsymmetricDecryptionCypher(SecureString securePrivateKey);
        HMac GetHmacHasher(byte[] key);
        X509Certificate2 GetX509Certificate2(SecureString secureCertificate = null, SecureString secureKey = null);
        /// <summary>
        /// The RSA key size defaults to 2048, and the private key is optional.
        /// </summary>
        RSACryptoServiceProvider GetRsaCryptoServiceProvider(SecureString securePrivateKey = null, int keySize = 2048);
    }
}
