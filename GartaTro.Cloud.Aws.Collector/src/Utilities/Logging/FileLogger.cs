/*
 * Logger appending messages as lines to a file that stays open for the logger's lifetime and is
 * closed on disposal.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace GartaTro.Cloud.Aws.Collector.Utilities.Logging
{
    [ExcludeFromCodeCoverage]
    public class FileLogger : LoggerBase
    {
        private TextWriter _logWriter;

        public FileLogger(LogLevel minimumLogLevel, string logPath)
            : base(minimumLogLevel)
        {
            // AppendText creates the file if it is missing and keeps existing content;
            // Synchronized wraps the writer so concurrent WriteLine calls are serialized.
            _logWriter = TextWriter.Synchronized(File.AppendText(logPath));
        }

        protected override void LogInternal(string message)
        {
            _logWriter.WriteLine(message);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing && _logWriter != null)
            {
                _logWriter.Dispose();
                // Clearing the field makes a second Dispose skip the writer.
                _logWriter = null;
            }   
        }
    }
}
