/*
 * Shared base for the version readers: it checks and stores the logger, callback and stream that
 * subclasses use. It also declares Parse, which each subclass implements to read the whole file
 * and drive the callback.
 */
using GartaTro.Collector.Common.Interfaces;
using System;
using System.IO;

namespace GartaTro.Collector.Siokit.Common.Implementation
{
    public abstract class IokitReaderBase
    {
        protected readonly ITrace _logger;
        protected readonly IIokitReaderCallback _callback;
        protected readonly Stream _file;
        /// <summary>
        /// Static and initialised to false; subclasses pass it to each Utf8Reader they create, so
        /// changing it affects every reader in the process.
        /// </summary>
        protected static bool _isDebug = false;

        public IokitReaderBase(ITrace logger, IIokitReaderCallback callback, Stream file)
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

            _logger = logger;
            _callback = callback;
            _file = file;
        }

        public abstract void Parse();
    }
}
