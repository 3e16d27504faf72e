using System;
using System.Globalization;
using System.IO;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;

namespace GartaTro.Collector.Siokit.Common.Utility
{
    /// <summary>
    /// Signs the start of an upload session: SHA256withRSA (PKCS#1 v1.5) over the UTF-8 text
    /// "collectorId\ntimestamp\nprotocol" (timestamp as yyyy-MM-ddTHH:mm:ssZ), with the collector's
    /// private key given as Base64 of its PEM text. The signature is returned as Base64.
    /// </summary>
    public class WebServiceSessionAuth
    {
        private readonly string _collectorId;
        private readonly DateTime _utcTime;
        private readonly string _protocol;
        private readonly string _base64EncodedPrivateKey;

        public WebServiceSessionAuth(string collectorId, DateTime utcTime, string protocol, string base64EncodedPrivateKey)
        {
            _collectorId = collectorId ?? throw new ArgumentNullException(nameof(collectorId));
            _utcTime = utcTime;
            _protocol = protocol ?? throw new ArgumentNullException(nameof(protocol));
            _base64EncodedPrivateKey = base64EncodedPrivateKey ?? throw new ArgumentNullException(nameof(base64EncodedPrivateKey));
        }

        public string GenerateSignature()
        {
            var pem = Encoding.UTF8.GetString(Convert.FromBase64String(_base64EncodedPrivateKey));
            object key;
            using (var reader = new StringReader(pem))
            {
                key = new PemReader(reader).ReadObject();
            }
            var privateKey = (key as AsymmetricCipherKeyPair)?.Private ?? key as AsymmetricKeyParameter;
            if (privateKey == null || !privateKey.IsPrivate)
            {
                throw new InvalidOperationException("Invalid RSA private key");
            }

            var text = _collectorId + "\n" + _utcTime.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture) + "Z\n" + _protocol;
            var data = Encoding.UTF8.GetBytes(text);
            var signer = SignerUtilities.GetSigner("SHA256withRSA");
            signer.Init(true, privateKey);
            signer.BlockUpdate(data, 0, data.Length);
            return Convert.ToBase64String(signer.GenerateSignature());
        }
    }
}
