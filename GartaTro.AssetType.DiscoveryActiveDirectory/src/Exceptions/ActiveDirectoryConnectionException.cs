/*
 * Thrown by DiscoveryActiveDirectoryDataProvider when the directory path cannot be resolved or
 * bound, or a search fails.
 */
using System;

namespace GartaTro.AssetType.DiscoveryActiveDirectory.Exceptions
{
    public class ActiveDirectoryConnectionException : Exception
    {
        public ActiveDirectoryConnectionException(string message)
            : base(message)
        {
        }

        public ActiveDirectoryConnectionException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
