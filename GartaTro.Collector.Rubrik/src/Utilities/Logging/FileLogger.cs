/*
 * Logger that appends lines to a file opened at construction. File.AppendText creates the file if
 * it is missing, and TextWriter.Synchronized serializes writes from several threads.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace GartaTro.Collector.Rubrik.Utilities.Logging
{
    [ExcludeFromCodeCoverage]
    public class FileLogger : LoggerBase
    {
        private TextWriter _logWriter;

        public FileLogger(LogLevel minimumLogLevel, string logPath)
            : base(minimumLogLevel)
        {
            _logWriter = TextWriter.Synchronized(File.AppendText(logPath));
        }

        protected override void LogInternal(string message)
        {
            _logWriter.WriteLine(message);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (!disposing)
            {
                return;
            }

            // The writer is set to null after disposal, so a second Dispose returns here.
            if (_logWriter == null)
            {
                return;
            }

            _logWriter.Dispose();
            _logWriter = null;
        }
    }
}
