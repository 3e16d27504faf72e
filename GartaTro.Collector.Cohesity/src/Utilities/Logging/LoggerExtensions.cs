/*
 * Extension that logs, at Debug level, which method on which type is about to be called.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Cohesity.Utilities.Logging
{
    [ExcludeFromCodeCoverage]
    public static class LoggerExtensions
    {
        public static void LogSdkCall(this ILogger logger, Type sdkClient, string sdkMethod)
        {
            Guard.ArgumentIsNotNull(logger, nameof(logger));
            logger.Log(LogLevel.Debug, $"Calling method {sdkMethod} in {sdkClient}");
        }
    }
}
