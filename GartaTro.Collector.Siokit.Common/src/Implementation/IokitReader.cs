/*
 * Chooses the parser by peeking at the stream's first byte and then restoring the position: a
 * leading 'V' selects the version-2 reader, and anything else the version-1 reader. Parse forwards
 * to the chosen reader, which starts reading from the original position.
 */
using GartaTro.Collector.Common.Interfaces;
using System;
using System.IO;

namespace GartaTro.Collector.Siokit.Common.Implementation
{
    public class IokitReader
    {
        private readonly IokitReaderBase _iokitReader;

        public IokitReader(ITrace logger, IIokitReaderCallback callback, Stream file)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            if (callback == null)
            {
                throw new ArgumentNullException("callback");
            }

            if (file == null)
            {
                throw new ArgumentNullException("file");
            }

            // Seeking is needed to put back the peeked byte, and the version-2 readers seek again
            // later.
            if (!file.CanSeek)
            {
                throw new ArgumentException("file must be a seekable stream.");
            }

            long initialPosition = file.Position;

            // Peak at the incoming stream to figure out how to construct.

            int readByte = file.ReadByte();
            if (readByte == -1)
            {
                logger.Error("Unexpected end of IOKIT file at first character.");
                // An empty stream is reported with a plain Exception rather than
                // IokitReaderException.
                throw new Exception("Unexpected end of file");
            }

            file.Seek(initialPosition, SeekOrigin.Begin);

            // ReadByte returns an int, which is compared with the character code of 'V'; only this
            // first byte decides the version.
            if (readByte == 'V')
            {
                // IOKIT 2 file
                _iokitReader = new Iokit2Reader(logger, callback, file);
            }
            else
            {
                // IOKIT 1 file
                _iokitReader = new Iokit1Reader(logger, callback, file);
            }
        }

        public void Parse()
        {
            _iokitReader.Parse();
        }
    }
}
