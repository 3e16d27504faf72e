/*
 * Signals that the system's software version is not supported, and uses a default message when
 * none is given.
 */
using System;

namespace GartaTro.AssetType.NetApp.Exceptions
{
    public class NetAppUnsupportedOnTapVersionException : Exception
    {
        public NetAppUnsupportedOnTapVersionException() : base("The software version is not supported.") { }
        public NetAppUnsupportedOnTapVersionException(string message) : base(message) { }
        public NetAppUnsupportedOnTapVersionException(string message, Exception inner) : base(message, inner) { }
    }
}
