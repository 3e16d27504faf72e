/*
 * Appends timestamped messages to a file, creating the file when it is missing; the file stays
 * open until the logger is disposed.
 */
namespace GartaTro.Collector.Nutanix.Utilities.Logging;

using System.Diagnostics.CodeAnalysis;
using System.IO;

/// <summary>
/// The <see cref="FileLogger"/> writes to a file.  Pass the filename as the only parameter to the constructor.
/// </summary>
[ExcludeFromCodeCoverage]
public class FileLogger : LoggerBase
{
    private TextWriter? _logWriter;

    /// <summary>
    /// Initializes a new instance of the <see cref="FileLogger"/> class.
    /// </summary>
    /// <param name="minimumLogLevel">Minimum log level</param>
    /// <param name="logPath">Path to log file</param>
    public FileLogger(LogLevel minimumLogLevel, string logPath)
        : base(minimumLogLevel)
    {
        // The writer is wrapped so that concurrent Log calls take one lock and their lines do not
        // interleave.
        _logWriter = TextWriter.Synchronized(File.AppendText(logPath));
    }

    /// <inheritdoc />
    protected override void LogInternal(string message)
    {
        _logWriter!.WriteLine(message);
    }

    /// <inheritdoc />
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

        _logWriter.Dispose();
        // Clearing the field makes a second Dispose call return early at the null check.
        _logWriter = null;
    }
}
