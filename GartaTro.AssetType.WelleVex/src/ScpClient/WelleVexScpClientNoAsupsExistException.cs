/*
 * Signals that none of the tried autosupport names existed on the host.
 */
using System;

namespace GartaTro.AssetType.WelleVex.ScpClient
{
    public class WelleVexScpClientNoAsupsExistException : Exception
    {
        public WelleVexScpClientNoAsupsExistException(string message)
            : base(message)
        {
        }
    }
}
