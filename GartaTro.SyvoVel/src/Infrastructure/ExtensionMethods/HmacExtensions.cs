/*
 * Feeds a stream into a BouncyCastle HMAC in readBufferSize chunks, from the stream's current
 * position until ReadAsync returns 0, then finishes the MAC into a GetMacSize-byte array. Bytes
 * passed to BlockUpdate before this call stay part of the result, so callers can prefix extra data
 * ahead of the stream content.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Org.BouncyCastle.Crypto.Macs;

namespace GartaTro.SyvoVel.Infrastructure.ExtensionMethods
{
    public static class HmacExtensions
    {
        public static async Task<byte[]> ComputeHash(this HMac hasher, Stream inputContent, CancellationToken cancellationToken, int readBufferSize = 8192)
        {
            var contentSample = new byte[readBufferSize];

            while (true)
            {
                var numberOfBytesRead = await inputContent.ReadAsync(contentSample, 0, readBufferSize, cancellationToken);

                // ReSharper disable once InvertIf
                if (numberOfBytesRead <= 0)
                {
                    // End of Stream
                    break;
                }

                hasher.BlockUpdate(contentSample, 0, numberOfBytesRead);
            }

            var hash = new byte[hasher.GetMacSize()];
            hasher.DoFinal(hash, 0);

            return hash;
        }
    }
}
