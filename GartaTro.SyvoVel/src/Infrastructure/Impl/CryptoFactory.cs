/*
 * Builds the cryptographic objects used elsewhere: random bytes, AES-256-CBC transforms, RSA-OAEP
 * block ciphers, HMAC-SHA256 hashers, and RSA providers or certificates loaded from PEM text. Keys
 * arrive as SecureString values and are turned into plain strings with UnSecure before PEM
 * parsing. Symmetric and asymmetric objects come back wrapped with a flag recording their
 * direction, which the Encrypt and Decrypt extension methods check before use. When no certificate
 * or key is passed, the client certificate and key from the injected configuration are used.
 */
using System;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.SyvoVel.BusinessObjects;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Macs;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using static GartaTro.SyvoVel.Infrastructure.ExtensionMethods.StringExtensions;

namespace GartaTro.SyvoVel.Infrastructure.Impl
{
    public class CryptoFactory : ICryptoFactory
    {
        private readonly IMetaConfiguration _configuration;

        public CryptoFactory(IMetaConfiguration configuration)
        {
            _configuration = configuration;
        }

        /// <summary>
        /// Fills the array from the operating system's cryptographic random generator; a size of 0
        /// returns an empty array.
        /// </summary>
        public byte[] GetRandomByteArray(int size)
        {
            var randomByteArray = new byte[size];
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(randomByteArray);
            }
            return randomByteArray;
        }

        /// <summary>
        /// Accepts only a 32-byte key and a 16-byte IV and throws ArgumentException otherwise;
        /// blocksSize is passed on as the AES KeySize in bits.
        /// </summary>
        public ICryptoTransform GetSymmetricEncryptionTransform(byte[] aesKey, byte[] iv, int blocksSize = 256)
        {
            if (aesKey == null || aesKey.Length != 256 / 8)
            {
                throw new ArgumentException("AES key must be 32 bytes long.", nameof(aesKey));
            }

            if (iv == null || iv.Length != 128 / 8)
            {
                throw new ArgumentException("IV must be 16 bytes long.", nameof(iv));
            }

            return CreateTransform(true, aesKey, iv, blocksSize);
        }

        /// <summary>
        /// Applies the same key and IV checks as the encryption variant; the returned transform is
        /// flagged for decryption.
        /// </summary>
        public ICryptoTransform GetSymmetricDecryptionTransform(byte[] aesKey, byte[] iv, int blocksSize = 256)
        {
            if (aesKey == null || aesKey.Length != 256 / 8)
            {
                throw new ArgumentException("AES key must be 32 bytes long.", nameof(aesKey));
            }

            if (iv == null || iv.Length != 128 / 8)
            {
                throw new ArgumentException("IV must be 16 bytes long.", nameof(iv));
            }

            return CreateTransform(false, aesKey, iv, blocksSize);
        }

        public IAsymmetricBlockCipher GetAsymmetricEncryptionCypher(SecureString securePrivateKey)
        {
            return GetAsymmetricBlockCypher(true, securePrivateKey);
        }

        public IAsymmetricBlockCipher GetAsymmetricDecryptionCypher(SecureString securePrivateKey)
        {
            var asymmetricBlockCypher = GetAsymmetricBlockCypher(false, securePrivateKey);
            return asymmetricBlockCypher;
        }

        /// <summary>
        /// Uses SHA-256, so GetMacSize is 32. The returned hasher keeps its state across
        /// BlockUpdate calls until DoFinal.
        /// </summary>
        public HMac GetHmacHasher(byte[] key)
        {
            var hasher = new HMac(new Sha256Digest());
            hasher.Init(new KeyParameter(key));
            return hasher;
        }

        /// <summary>
        /// Either argument left null falls back to the configured client certificate or client key.
        /// The key PEM may hold a private key or a key pair, but it must resolve to an RSA private
        /// key with CRT parameters, or the cast below throws InvalidCastException.
        /// </summary>
        public X509Certificate2 GetX509Certificate2(SecureString secureCertificate = null, SecureString secureKey = null)
        {
            var clientCertificate = secureCertificate ?? _configuration.ClientCert;
            var clientKey = secureKey ?? _configuration.ClientKey;

            var certificate = new X509Certificate2(UTF8Encoding.UTF8.GetBytes(clientCertificate.UnSecure()));

            object keyObject;
            using (var stringReader = new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(clientKey.UnSecure()))))
            {
                var pemReader = new PemReader(stringReader);
                keyObject = pemReader.ReadObject();

                if (keyObject is AsymmetricCipherKeyPair asymmetricCipherKeyPair)
                {
                    keyObject = asymmetricCipherKeyPair.Private;
                }
            }

            var privateKeyRsa = DotNetUtilities.ToRSAParameters((RsaPrivateCrtKeyParameters)keyObject);

            // The container is named after the certificate, so repeated calls reuse one persisted key container
            // instead of leaving a new one in the key store each time.
            var cspParameters = new CspParameters { KeyContainerName = certificate.Thumbprint, KeyNumber = 1, Flags = CspProviderFlags.NoFlags };

            using (var provider = new RSACryptoServiceProvider(2048, cspParameters))
            {
                provider.ImportParameters(privateKeyRsa);
                // .NET cannot set PrivateKey on a certificate; the copy carries the key instead.
                certificate = certificate.CopyWithPrivateKey(provider);
            }

            return certificate;
        }

        /// <summary>
        /// Unlike GetX509Certificate2, this requires the PEM to parse to a full key pair; anything
        /// else throws ArgumentException. The provider is created with keySize and then filled with
        /// the imported key, and the caller owns and disposes it.
        /// </summary>
        public RSACryptoServiceProvider GetRsaCryptoServiceProvider(SecureString securePrivateKey = null, int keySize = 2048)
        {
            var privateKey = securePrivateKey ?? _configuration.ClientKey;

            var rsaCryptoServiceProvider = new RSACryptoServiceProvider(keySize);

            using (var stringReader = new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(privateKey.UnSecure()))))
            {
                if (new PemReader(stringReader).ReadObject() is AsymmetricCipherKeyPair keyPair)
                {
                    rsaCryptoServiceProvider.ImportParameters(DotNetUtilities.ToRSAParameters((RsaPrivateCrtKeyParameters)keyPair.Private));
                }
                else
                {
                    throw new ArgumentException($"The argument does not contain an {nameof(AsymmetricCipherKeyPair)}", nameof(securePrivateKey));
                }
            }

            return rsaCryptoServiceProvider;
        }

        #region Helpers

        /// <summary>
        /// Uses CBC with PKCS7 padding, so ciphertext length rounds up to the next 16-byte
        /// multiple. Example: 40 bytes encrypt to 48, and 32 bytes also encrypt to 48 because a
        /// full padding block is added.
        /// </summary>
        private static ICryptoTransform CreateTransform(bool forEncryption, byte[] aesKey, byte[] iv, int blocksSize)
        {
            var aes = new AesCryptoServiceProvider
            {
                Mode = CipherMode.CBC,
                Padding = PaddingMode.PKCS7,
                KeySize = blocksSize,
                Key = aesKey,
                IV = iv
            };

            return forEncryption ? new CryptoTransformWrapper(aes.CreateEncryptor(), true) : new CryptoTransformWrapper(aes.CreateDecryptor(), false);
        }

        /// <summary>
        /// Initializes OAEP over RSA from PEM text. A bare RSA key is used as given in either
        /// direction, while a key pair contributes its public half for encryption and its private
        /// half for decryption. Anything else throws InvalidOperationException.
        /// </summary>
        private IAsymmetricBlockCipher GetAsymmetricBlockCypher(bool forEncryption, SecureString secureKey)
        {
            var cypher = new OaepEncoding(new RsaEngine());
            var keyContent = secureKey.UnSecure();
            using (var stringReader = new StringReader(keyContent))
            {
                var pemReader = new PemReader(stringReader);
                var key = pemReader.ReadObject();

                if (key is RsaKeyParameters rsaKeyParameters)
                {
                    cypher.Init(forEncryption, rsaKeyParameters);
                }

                if (key is AsymmetricCipherKeyPair asymmetricCipherKeyPair)
                {
                    cypher.Init(forEncryption, forEncryption ? asymmetricCipherKeyPair.Public : asymmetricCipherKeyPair.Private);
                }

                if (!(key is RsaKeyParameters) && !(key is AsymmetricCipherKeyPair))
                {
                    throw new InvalidOperationException("meta.xml's ClientKey is invalid");
                }
            }

            return new AsymmetricBlockCipherWrapper(cypher, forEncryption);
        }
        #endregion
    }
}
