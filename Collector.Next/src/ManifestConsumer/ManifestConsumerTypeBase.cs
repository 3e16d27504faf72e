/*
 * Describes a kind of manifest consumer: its identity, category, accessibility and contract
 * schema, and leaves MakeAsync to subclasses to build consumer instances. ManifestConsumerBase
 * reads Session and ContractSchema from this type to set up its logger and to choose how commits
 * are dispatched.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Collector.Common.Helper;
using Collector.Common.Interfaces;
using Collector.Common.Trace;
using Collector.Next.Interfaces;

namespace Collector.Next.ManifestConsumer
{
    public class ManifestConsumerTypeSchema : IManifestConsumerTypeSchema
    {
        public Type ConfigType { get; set; } = null;
        public Type InformationType { get; set; } = null;
        /// <summary>
        /// When this is null, Commit in ManifestConsumerBase takes the old pattern without options;
        /// when it is set, commit options are created or converted to this type and a matching
        /// CommitAsync overload is looked up.
        /// </summary>
        public Type CommitOptionsType { get; set; } = null;
    }

    public abstract class ManifestConsumerTypeBase : RuntimeObjectBase, IManifestConsumerType
    {
        public string Id { get; }
        public string Name { get; }
        public string Description { get; }
        public IManifestConsumerCategoryInformation Category { get; }
        public ManifestConsumerTypeAccessibility Accessibility { get; }
        /// <summary>
        /// May be null, in which case ManifestConsumerBase treats the consumer as having no
        /// contract.
        /// </summary>
        public IManifestConsumerTypeSchema ContractSchema { get; }

        public ICollectorSessionInformation Session { get; }

        protected ITrace Trace { get; }

        /// <summary>
        /// Must be overridden by subclasses to implement the actual creation logic.
        /// </summary>
        /// <typeparam name="TConfig">The specific type of the configuration object.</typeparam>
        /// <param name="config">The configuration object.</param>
        /// <param name="progress">Optional progress reporter.</param>
        /// <param name="cancellationToken">Optional cancellation token.</param>
        /// <returns>The created manifest consumer instance.</returns>
        public abstract Task<IManifestConsumer> MakeAsync<TConfig>(TConfig config, IProgress<IProgressDetails> progress, CancellationToken cancellationToken);


        protected ManifestConsumerTypeBase(ICollectorSessionInformation session, string id, string name, string description, IManifestConsumerCategoryInformation category, ManifestConsumerTypeAccessibility manifestConsumerTypeAccessibility, IManifestConsumerTypeSchema contractSchema): base("ConsumerType", name)
        {
            Session = session;

            Id = id;
            Name = name;
            Description = description;
            Category = category;
            Accessibility = manifestConsumerTypeAccessibility;
            ContractSchema = contractSchema;

            // The log context is the Id, while the base object gets the display name.
            Trace = new ContextLogger(session?.Log, Id);

            Trace.Debug("Manifest Consumer Type created.");
        }
    }
}
