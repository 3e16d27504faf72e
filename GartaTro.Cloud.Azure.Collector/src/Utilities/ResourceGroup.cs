namespace GartaTro.Cloud.Azure.Collector.Utilities
{
    /// <summary>
    /// One kind of Azure resource the collection gathers (virtual machines, disks...). The key
    /// names the kind in the inventory, under Resources and Status.
    /// </summary>
    public class ResourceGroup
    {
        public ResourceGroup(string key, string description)
        {
            Key = key;
            Description = description;
        }

        public string Key { get; }

        public string Description { get; }

        public override string ToString()
        {
            return Key;
        }
    }
}
