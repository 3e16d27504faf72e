/*
 * Logging contract; implementers must also release resources through Dispose.
 */
#pragma warning disable CS8632
namespace GartaTro.Collector.Nutanix.Utilities.Logging
{
    public interface ILogger : System.IDisposable
    {
        void Log(LogLevel logLevel, string message);
        void Log(LogLevel logLevel, object data);
        /// <summary>
        /// Overloads accept plain text, an arbitrary object or an exception.
        /// </summary>
        void Log(LogLevel logLevel, System.Exception exception);
    }
}
