/*
 * Shared base for the IOKIT format readers: it checks and stores the logger, callback and input
 * stream that each subclass uses in its own Parse.
 */
using System;
using System.IO;
using GartaTro.Collector.Common.Interfaces;

namespace VALDAFEN.App.IoKitAnalysis
{
    public abstract class IokitReaderBase
    {
        protected readonly ITrace _logger;
        protected readonly IIokitReaderCallback _callback;
        protected readonly Stream _file;
        /// <summary>
        /// Static, so a single value is shared by every reader instance of every subclass.
        /// </summary>
        protected static bool _isDebug = false;

        public IokitReaderBase(ITrace logger, IIokitReaderCallback callback, Stream file)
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


            this._logger = logger;
            this._callback = callback;
            this._file = file;
        }

        public abstract void Parse();
    }
}
