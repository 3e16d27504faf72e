/*
 * Base for resource kinds identified by Key with a Description; ToString returns Key, and each
 * response model passes a subclass instance to its base constructor.
 */
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Nutanix.Utilities
{
    [ExcludeFromCodeCoverage]
    public abstract class ResourceType
    {
        protected ResourceType(string key, string description)
        {
            Key = key;
            Description = description;
        }

        public string Key { get; set; }

        public string Description { get; set; }

        public override string ToString()
        {
            return Key;
        }
    }
}
