using System;
using System.IO;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.OpenSsl;

namespace GartaTro.Collector.Siokit.Common.Utility
{
    /// <summary>
    /// RSA-OAEP (SHA-1) encryption to a public key given as Base64 of its PEM text, the padding the
    /// IOKIT 2 reader removes.
    /// </summary>
    public static class RsaEncryptor
    {
        public static byte[] Encrypt(byte[] data, string base64PemRsaPublicKey)
        {
            var pem = Encoding.UTF8.GetString(Convert.FromBase64String(base64PemRsaPublicKey));
            object key;
            using (var reader = new StringReader(pem))
            {
                key = new PemReader(reader).ReadObject();
            }
            var publicKey = key as AsymmetricKeyParameter ?? (key as AsymmetricCipherKeyPair)?.Public;
            if (publicKey == null)
            {
                throw new InvalidOperationException("Invalid RSA public key");
            }

            var rsaEngine = new OaepEncoding(new RsaEngine());
            rsaEngine.Init(true, publicKey);
            return rsaEngine.ProcessBlock(data, 0, data.Length);
        }
    }
}
