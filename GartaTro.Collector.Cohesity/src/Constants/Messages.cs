using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Cohesity.Constants
{
    /// <summary>
    /// Messages
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class Messages
    {
        /// <summary>
        /// Wrong creedentials
        /// </summary>
        public const string UserPassWrong =
            "The User Name or Password you have entered is incorrect. Please check these details and try again.";

        /// <summary>
        /// Failed connection
        /// </summary>
        public const string ConnectionError =
            @"The connection failed to your Cohesity environment. This can be network-related error, the environment is not found or is not accessible. Please verify your connection is enabled and try again.";

        /// <summary>
        /// Missing authorisation token
        /// </summary>
        public const string NullAccessToken = @"The Access Token is null. You need to log in to get another one.";

        /// <summary>
        /// Insufficient permissions
        /// </summary>
        public const string InvalidPermission = "Invalid permissions.";

        /// <summary>
        /// Cancelled operation
        /// </summary>
        public const string OperationCancelled = "The operation was cancelled.";
    }
}
