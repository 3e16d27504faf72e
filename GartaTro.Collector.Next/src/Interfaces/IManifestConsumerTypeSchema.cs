/*
 * Names the Types used for a consumer's config, its information and its commit options.
 */
using System;

namespace GartaTro.Collector.Next.Interfaces
{
    public interface IManifestConsumerTypeSchema
    {
        System.Type ConfigType { get; }
        System.Type InformationType { get; }
        System.Type CommitOptionsType { get; }
    }
}
