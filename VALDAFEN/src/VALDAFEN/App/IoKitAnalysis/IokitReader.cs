/*
 * Picks a format-specific parser for an IOKIT stream and forwards Parse to it. The constructor
 * checks its arguments, peeks one byte, and moves the stream back to where it was. It then builds
 * an Iokit2Reader or an Iokit1Reader over the same stream, logger and callback, and Parse runs
 * whichever reader it built.
 */
using System;
using GartaTro.Collector.Common.Interfaces;
using System.IO;
using System.IO.Compression;

namespace VALDAFEN.App.IoKitAnalysis
{
    public class IokitReader
    {
        private readonly IokitReaderBase _iokitReader = null;

        public IokitReader(ITrace logger, IIokitReaderCallback callback, Stream file)
        {
            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }

            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            if (file == null)
            {
                throw new ArgumentNullException(nameof(file));
            }

            // The first byte is read and then the stream is moved back, so seeking is needed for
            // the chosen reader to start at the position the caller gave.
            if (!file.CanSeek)
            {
                throw new ArgumentException("file must be a seekable stream.");
            }

            {
                var initialPosition = file.Position;
                var firstChar = file.ReadByte();
                // An empty stream fails here with a plain Exception, not an IokitReaderException.
                if (firstChar == -1)
                {
                    logger.Error("Unexpected end of IOKIT file at first character.");
                    throw new Exception("Unexpected end of file");
                }

                file.Seek(initialPosition, SeekOrigin.Begin);

                if (firstChar == 'V') // IOKIT 2 files start with their "VALDAFEN IOKIT" header.
                    // Other files are IOKIT 1 (XML header and zlib payload).
                {
                    _iokitReader = new Iokit2Reader(logger, callback, file);
                }
                else
                {
                    _iokitReader = new Iokit1Reader(logger, callback, file);
                }
            }
        }

        public void Parse()
        {
            _iokitReader.Parse();
        }
    }
}
