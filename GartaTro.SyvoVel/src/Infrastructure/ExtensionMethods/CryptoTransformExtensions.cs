/*
 * Streams data through an ICryptoTransform block by block. Encrypt and Decrypt first require a
 * CryptoTransformWrapper whose direction flag matches, so a plain transform is rejected with
 * InvalidOperationException. Both then delegate to ProcessBlocks, which reads from the input's
 * current position and writes the transformed bytes to the output.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.SyvoVel.BusinessObjects;

namespace GartaTro.SyvoVel.Infrastructure.ExtensionMethods
{
    public static class CryptoTransformExtensions
    {
        public static async Task Encrypt(this ICryptoTransform transform, Stream inputStream, Stream outputStream, CancellationToken cancellationToken)
        {
            // ReSharper disable once SuspiciousTypeConversion.Global
            if (!(transform is CryptoTransformWrapper wrapper) || !wrapper.ForEncryption)
            {
                throw new InvalidOperationException("The transform is not suitable for encryption.");
            }

            await ProcessBlocks(transform, inputStream, outputStream, cancellationToken);
        }

        public static async Task Decrypt(this ICryptoTransform transform, Stream inputStream, Stream outputStream, CancellationToken cancellationToken)
        {
            // ReSharper disable once SuspiciousTypeConversion.Global
            if (!(transform is CryptoTransformWrapper wrapper) || wrapper.ForEncryption)
            {
                throw new InvalidOperationException("The transform is not suitable for decryption.");
            }

            await ProcessBlocks(transform, inputStream, outputStream, cancellationToken);
        }

        /// <summary>
        /// Each loop reads one InputBlockSize chunk. A full chunk goes through TransformBlock,
        /// while the first short read, including 0 at end of stream, goes through
        /// TransformFinalBlock and ends the loop. Example with a 16-byte AES block and 40 input
        /// bytes: two full blocks are transformed, then the last 8 bytes are finalized with padding
        /// into one more 16-byte block.
        /// </summary>
        private static async Task ProcessBlocks(ICryptoTransform transform, Stream inputStream, Stream outputStream, CancellationToken cancellationToken)
        {
            var contentBuffer = new byte[transform.InputBlockSize];
            var encryptedContentBuffer = new byte[transform.OutputBlockSize];

            while (true)
            {
                cancellationToken.ThrowIfCancellationRequested();

                var counter = await inputStream.ReadAsync(contentBuffer, 0, contentBuffer.Length, cancellationToken);

                if (counter < 0)
                {
                    throw new InvalidOperationException("Unexpected end of stream.");
                }

                if (counter < transform.InputBlockSize)
                {
                    // End of content
                    var finalTransformBytes = transform.TransformFinalBlock(contentBuffer, 0, counter);
                    await outputStream.WriteAsync(finalTransformBytes, 0, finalTransformBytes.Length, cancellationToken);
                    break;
                }

                // Only the returned count is written, since a transform may emit fewer bytes than
                // OutputBlockSize for a given block.
                var transformedBlockSize = transform.TransformBlock(contentBuffer, 0, counter, encryptedContentBuffer, 0);

                await outputStream.WriteAsync(encryptedContentBuffer, 0, transformedBlockSize, cancellationToken);
            }
        }
    }
}
