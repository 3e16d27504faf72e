/*
 * Exception for an SSH command that ran too long, with a fixed message prefix.
 */
using System;

namespace GartaTro.AssetType.ThreePar.Exceptions
{
    public class ThreeParTimeoutException : Exception
    {
        public ThreeParTimeoutException() : base("Ssh Command Timeout")
        {

        }

        /// <summary>
        /// The text is appended with no space, so "showsys" gives "Ssh Command Timeout:showsys".
        /// </summary>
        public ThreeParTimeoutException(string msg) : base("Ssh Command Timeout:" + msg)
        {

        }
    }
}
