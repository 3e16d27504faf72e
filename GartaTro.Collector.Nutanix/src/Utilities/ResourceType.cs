/*
 * Abstract key-and-description pair that identifies a kind of collected resource; ToString returns
 * only Key, so interpolating an instance yields its key.
 */
namespace GartaTro.Collector.Nutanix.Utilities;

using System.Diagnostics.CodeAnalysis;

/// <summary>
///     Everything that the collector will extract use generics functions to query the collector service for details
///     i.e GetFeatureInfo&lt;ItemDescription&gt;(new Identifier("acadia", "Continue"));
/// </summary>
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
