/*
 * Immutable name and version pair returned by registry lookups. The properties have no setters, so
 * the parameterless constructor leaves both null.
 */
using System.Diagnostics.CodeAnalysis;

namespace GartaTro.AssetType.Wmi.DataModel
{
    [ExcludeFromCodeCoverage]
    public class WmiAppInformation
    {
        public string Name { get; }
        public string Version { get; }

        public WmiAppInformation()
        { }

        public WmiAppInformation(string name, string version)
        {
            Name = name;
            Version = version;
        }
    }
}
