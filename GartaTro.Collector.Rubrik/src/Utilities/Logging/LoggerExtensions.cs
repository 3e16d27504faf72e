/*
 * Writes a Debug entry that names a called method and its type, for example Calling method M in
 * the type's full name. A null logger throws.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Rubrik.Utilities.Logging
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
