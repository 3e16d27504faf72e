/*
 * Exception for an SSH command that ran too long, with a fixed message prefix.
 */
using System;

namespace GartaTro.AssetType.Storwize.Exceptions
{
    public class StorwizeTimeoutException : Exception
    {
        public StorwizeTimeoutException() : base("Ssh Command Timeout")
        {

        }

        /// <summary>
        /// The text is appended with no space, so "lssystem" gives "Ssh Command Timeout:lssystem".
        /// </summary>
        public StorwizeTimeoutException(string msg) : base("Ssh Command Timeout:" + msg)
        {

        }
    }
}
