/*
 * Holds one virtual machine's details as plain settable properties: its identifier, name, state,
 * memory, maximum CPU count and the identifier of its host.
 */
using System;

namespace GartaTro.AssetType.Ssh.Models
{
    public class XenVmInfo
    {
        public string Uuid
        {
            get;set;
        }

        public string Name
        {
            get;set;
        }

        public string State
        {
            get; set;
        }

        public UInt64 Memory
        {
            get;set;
        }

        public int MaxCpus
        {
            get; set;
        }

        public string HostUuid
        {
            get;set;
        }
    }
}
