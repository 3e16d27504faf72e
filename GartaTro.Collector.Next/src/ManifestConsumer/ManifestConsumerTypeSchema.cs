/*
 * A mutable holder for a consumer type's config, information and commit-options types. A null
 * CommitOptionsType sends commits to the untyped CommitAsync.
 */
using GartaTro.Collector.Next.Interfaces;
using Newtonsoft.Json.Linq;
using System;

namespace GartaTro.Collector.Next.ManifestConsumer
{
    public class ManifestConsumerTypeSchema : IManifestConsumerTypeSchema
    {
        public Type ConfigType { get; set; }
        public Type InformationType { get; set; }
        public Type CommitOptionsType { get; set; }
        public ManifestConsumerTypeSchema()
        { }


    }
}
