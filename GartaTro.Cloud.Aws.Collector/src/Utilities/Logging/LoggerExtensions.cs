/*
 * Helper that records, at Debug level, which SDK client type and method is about to be called.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace GartaTro.Cloud.Aws.Collector.Utilities.Logging
{
    [ExcludeFromCodeCoverage]
    public static class LoggerExtensions
    {
        public static void LogSdkCall(this ILogger logger, Type sdkClient, string sdkMethod)
        {
            Guard.ArgumentIsNotNull(logger, nameof(logger));

            // The Type is formatted through its ToString, so the full type name appears.
            logger.Log(LogLevel.Debug, $"Calling method {sdkMethod} in {sdkClient}");
        }
    }
}
