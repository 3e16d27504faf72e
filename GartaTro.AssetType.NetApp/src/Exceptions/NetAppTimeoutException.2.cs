/*
 * Signals an SSH command timeout; the message is "Ssh Command Timeout:" followed by the given
 * text, usually the command.
 */
using System;

namespace GartaTro.AssetType.NetApp.Exceptions
{
    public class NetAppTimeoutException : Exception
    {
        public NetAppTimeoutException() : base("Ssh Command Timeout")
        {
        }
        public NetAppTimeoutException(string msg)
            : base("Ssh Command Timeout:" + msg)
        { }
    }
}
