/*
 * An address given as a vCenter answers as a single ESXi host, which is not collected from
 * directly; the message names the address.
 */
using System;

namespace GartaTro.SyvoVel.DomainObjects.Exceptions
{
    public class EsxiServerNotSupportedException : Exception
    {
        public EsxiServerNotSupportedException(string serverAddress)
            : base($"'{serverAddress}' is an ESXi host. Please connect to the vCenter that manages it instead.")
        {
            ServerAddress = serverAddress;
        }

        public string ServerAddress { get; }
    }
}
