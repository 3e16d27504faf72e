/*
 * Logger that appends timestamped lines to a file through a thread-synchronized writer.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace GartaTro.Collector.Cohesity.Utilities.Logging
{
    [ExcludeFromCodeCoverage]
    public class FileLogger : LoggerBase
    {
        private TextWriter _logWriter;

        public FileLogger(LogLevel minimumLogLevel, string logPath)
            : base(minimumLogLevel)
        {
            // AppendText creates the file if it is missing. The synchronized wrapper serializes
            // concurrent WriteLine calls.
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

            if (_logWriter == null)
            {
                return;
            }
            
            // Clearing the field makes a second Dispose return early instead of disposing again.
            _logWriter.Dispose();
            _logWriter = null;
        }
    }
}
