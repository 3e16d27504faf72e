/*
 * Describes consumer types: a schema naming the config, information and commit options types, and
 * an abstract type base that holds a type's identity, category, accessibility and schema and
 * builds consumer instances through MakeAsync. Consumers read these values through their
 * ConsumerType.
 */
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Next.Interfaces;
using System;

namespace GartaTro.Collector.Next.ManifestConsumer
{
    public class ManifestConsumerTypeSchema : IManifestConsumerTypeSchema
    {
        public Type ConfigType { get; set; }
        public Type InformationType { get; set; }

        /// <summary>
        /// When null, commit goes through the plain CommitAsync; when set, Commit creates or
        /// deserializes options of this type and CommitAsync&lt;T&gt; looks for a CommitAsync
        /// overload taking exactly this type.
        /// </summary>
        public Type CommitOptionsType { get; set; }
    }

    public abstract class ManifestConsumerTypeBase : RuntimeObjectBase, IManifestConsumerType, IManifestConsumerFactory
    {
        protected ManifestConsumerTypeBase(ICollectorSessionInformation session, string id, string name, string description, IManifestConsumerCategoryInformation category, ManifestConsumerTypeAccessibility manifestConsumerTypeAccessibility, IManifestConsumerTypeSchema contractSchema) : base("ConsumerType", name)
        {

            Session = session;
            Id = id;
            Name = name;
            Description = description;
            Category = category;
            Accessibility = manifestConsumerTypeAccessibility;
            ContractSchema = contractSchema;
            // Log entries are tagged with the type Id.
            Trace = new GartaTro.Collector.Common.Trace.ContextLogger(Session?.Log, Id);
            Trace.Debug("Manifest Consumer Type created.");
        }

        public string Id { get; }
        public string Name { get; }
        public string Description { get; }

        public IManifestConsumerCategoryInformation Category { get; }
        public ManifestConsumerTypeAccessibility Accessibility { get; }
        public IManifestConsumerTypeSchema ContractSchema { get; }

        public ICollectorSessionInformation Session { get; }
        protected GartaTro.Collector.Common.Interfaces.ITrace Trace { get; }
        /// <summary>
        /// Derived types create and return a consumer from the given config, reporting progress.
        /// </summary>
        public abstract System.Threading.Tasks.Task<IManifestConsumer> MakeAsync<TConfig>(TConfig config, System.IProgress<GartaTro.Collector.Common.Interfaces.IProgressDetails> progress, System.Threading.CancellationToken cancellationToken);
    }
}
