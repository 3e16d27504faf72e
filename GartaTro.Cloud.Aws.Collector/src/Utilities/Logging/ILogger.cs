/*
 * Disposable logging abstraction that takes a message, any object or an exception at one of four
 * levels. Debug has the lowest value.
 */
using System;

namespace GartaTro.Cloud.Aws.Collector.Utilities.Logging
{
	public interface ILogger : IDisposable
	{
		void Log(LogLevel logLevel, string message);

		void Log(LogLevel logLevel, object data);

		void Log(LogLevel logLevel, Exception exception);
	}

	public enum LogLevel
	{
		Debug,

		Info,

		Warning,

		Error
	}
}
