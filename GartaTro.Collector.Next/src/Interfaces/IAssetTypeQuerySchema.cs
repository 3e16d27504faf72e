/*
 * Names a query type and gives the Types of its options and result classes.
 */
using System;

namespace GartaTro.Collector.Next.Interfaces
{
    public interface IAssetTypeQuerySchema
    {
        string QueryType { get; }
        Type OptionsClass { get; }
        Type ResultClass { get; }
    }
}
