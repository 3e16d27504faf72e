/*
 * Holds an RSA key pair: the public key as text and the private key in a SecureString.
 */
using System.Security;

namespace GartaTro.Collector.Common.Models
{
    public class RsaKeyPair
    {
        public string PublicKey { get; set; }

        public SecureString PrivateKey { get; set; }
    }
}
