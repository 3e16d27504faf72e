/*
 * Holds one GPU's name and a memory size counted in megabytes.
 */
namespace GartaTro.AssetType.Ssh.DataModel.DataModels.GPU
{

    public class SshInternalGpuInformation
    {
        public string Name { get; set; }
        public long MemoryMb { get; set; }
    }
}
