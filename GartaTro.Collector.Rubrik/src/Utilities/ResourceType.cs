/*
 * Base for resource kinds identified by a key and a description. ToString returns the key, and
 * CollectorResponseBase uses the same key as the prefix of every file name it writes.
 */
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.Collector.Rubrik.Utilities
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
