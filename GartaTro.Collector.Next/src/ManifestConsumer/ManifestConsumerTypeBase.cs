/*
 * Abstract base for a consumer type. It holds the type's identity, category, accessibility and
 * contract schema; the schema's CommitOptionsType controls how ManifestConsumerBase commits. It
 * also acts as the factory through MakeAsync. Consumers reach the session given here through
 * ConsumerType.Session, and the trace is tagged with the type id.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;
using GartaTro.Collector.Next.Interfaces;

namespace GartaTro.Collector.Next.ManifestConsumer
{
	public abstract class ManifestConsumerTypeBase : RuntimeObjectBase, IManifestConsumerType, IManifestConsumerTypeInformation, INextRuntimeObject, IManifestConsumerFactory
	{
		public string Id { get; }

		public string Name { get; }

		public string Description { get; }

		public IManifestConsumerCategoryInformation Category { get; }

		public ManifestConsumerTypeAccessibility Accessibility { get; }

		public IManifestConsumerTypeSchema ContractSchema { get; }

		public ICollectorSessionInformation Session { get; }

		protected ITrace Trace { get; }

		protected ManifestConsumerTypeBase(ICollectorSessionInformation session, string id, string name, string description, IManifestConsumerCategoryInformation category, ManifestConsumerTypeAccessibility manifestConsumerTypeAccessibility, IManifestConsumerTypeSchema contractSchema)
			: base("ConsumerType", name)
		{
			Session = session;
			Id = id;
			Name = name;
			Description = description;
			Category = category;
			Accessibility = manifestConsumerTypeAccessibility;
			ContractSchema = contractSchema;
			Trace = new ContextLogger(Session?.Log, Id);
			Trace.Debug("Manifest Consumer Type created.");
		}
		/// <summary>
		/// Generic in the config type, so each subclass decides which config objects it accepts
		/// when building a consumer.
		/// </summary>
		public abstract Task<IManifestConsumer> MakeAsync<TConfig>(TConfig config, IProgress<IProgressDetails> progress, CancellationToken cancellationToken);

	}
}
