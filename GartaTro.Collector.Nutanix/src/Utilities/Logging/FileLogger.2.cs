/*
 * Appends messages through a synchronized writer to the file at logPath, which is created if
 * missing, so concurrent writes do not interleave; the file stays open until disposal.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace GartaTro.Collector.Nutanix.Utilities.Logging
{
    [ExcludeFromCodeCoverage]
    public class FileLogger : LoggerBase
    {
        private TextWriter _logWriter;

        public FileLogger(LogLevel minimumLogLevel, string logPath) : base(minimumLogLevel)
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
                return;

            // The field is cleared after disposal, so a second Dispose does nothing.
            if (_logWriter == null)
                return;

            _logWriter.Dispose();
            _logWriter = null;
        }
    }
}
