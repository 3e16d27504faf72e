namespace GartaTro.AssetType.Ssh.DataModel.DataModels
{
    /// <summary>
    /// A hypervisor host the Linux machine belongs to (a Xen host as "xe host-list" lists it).
    /// </summary>
    public class SshVmHostingComputerSystem
    {
        public string? Name { get; set; }
        public string? ElementName { get; set; }
        public string? Description { get; set; }
    }
}
