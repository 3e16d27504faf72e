namespace GartaTro.Cloud.Aws.Collector.Utilities
{
    /// <summary>
    /// Polymorphic constant representing a resource group (e.g. EC2, ELB, RDS)
    /// </summary>
    public abstract class ResourceGroup : PolymorphicEnum<string>
    {
        protected ResourceGroup(string key, string description) : base(key)
        {
            Description = description;
        }

        public string Description { get;set; }

        /// <summary>
        /// Prints the key alone, so JSON output and log text show the short key and not the
        /// description.
        /// </summary>
        public override string ToString()
        {
            return Key;
        }
    }
}
