/*
 * Wraps a single settable array of hosting computer systems, which is null until assigned.
 */
namespace GartaTro.AssetType.Ssh.DataModel.DataModels
{
    public class SshVmInformation
    {
        public SshVmHostingComputerSystem[] HostingComputerSystems { get; set; }
    }
}
