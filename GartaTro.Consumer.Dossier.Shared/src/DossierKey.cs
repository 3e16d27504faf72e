/*
 * Supplies the RSA key text for the serializer. It reads an embedded resource into a byte array
 * and AES-decrypts it through the Encryption helper, using this class's key and IV arrays. The
 * resulting UTF-8 text is then copied character by character into a SecureString.
 */
using System.Linq;
using System.Reflection;
using System.Security;
using System.Text;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Helper;

namespace GartaTro.Consumer.Dossier.Shared
{
    internal static class DossierKey
    {
        static readonly byte[] key = new byte[]
        {
                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
        };

        static readonly byte[] iv = new byte[]
        {
                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
        };

        public static async Task<SecureString> GetValue()
        {
            var res = await ExtractResource("GartaTro.Consumer.Dossier.Shared.Resources.Dossier.key");
            // Aggregate appends each decoded character to a single SecureString, which is then
            // returned.
            return Encoding.UTF8.GetString(Encryption.AesDecrypt(key, iv, res)).Aggregate(new SecureString(), (ss, ch) => { ss.AppendChar(ch); return ss; });
        }

        public static async Task<byte[]> ExtractResource(string filename)
        {
            using (var resFilestream = Assembly.GetExecutingAssembly().GetManifestResourceStream(filename))
            {
                if (resFilestream == null)
                {
                    // A missing resource yields null, and GetValue passes that null on to
                    // AesDecrypt.
                    return null;
                }

                // The buffer is sized to the whole resource and filled with a single ReadAsync
                // call.
                var ba = new byte[resFilestream.Length];
                await resFilestream.ReadAsync(ba, 0, ba.Length);
                return ba;
            }
        }
    }
}
