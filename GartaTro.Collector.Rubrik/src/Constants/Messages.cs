/*
 * User-facing error texts held as compile-time constants, so their values are inlined into calling
 * assemblies and those need rebuilding after an edit; they cover wrong credentials, connection
 * failure, a null access token, permissions and cancellation.
 */
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Rubrik.Constants
{
    [ExcludeFromCodeCoverage]
    public static class Messages
    {
        public const string UserPassWrong = "The User Name or Password you have entered is incorrect. Please check these details and try again.";
        public const string ConnectionError = "The connection failed to your Rubrik environment. This can be network-related error, the environment is not found or is not accessible. Please verify your connection is enabled and try again.";
        public const string NullAccessToken = "The Access Token is null. You need to log in to get another one.";
        public const string InvalidPermission = "Invalid permissions.";
        public const string OperationCancelled = "The operation was cancelled.";
    }
}
