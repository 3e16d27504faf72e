/*
 * Pairs a named gather type with the Type of its options class.
 */
using System;

namespace GartaTro.Collector.Next.Interfaces
{
    public interface IAssetTypeGatherSchema
    {
        string GatherType { get; }
        Type OptionsClass { get; }
    }
}
