/*
 * Abstract base for asset types. It holds the session, identity, category, accessibility and
 * contract schema given at construction, all read-only afterwards. It gives subclasses a logger
 * scoped to the type id. Subclasses supply MakeAsync, which builds an adaptor from a
 * configuration.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;
using GartaTro.Collector.Next.Interfaces;

namespace GartaTro.Collector.Next.AssetType
{
    public abstract class AssetTypeBase : RuntimeObjectBase, IAssetType
    {
        protected AssetTypeBase(
            ICollectorSessionInformation session, 
            string id,
            string name,
            string description, 
            IAssetTypeCategoryInformation typeCategory,
            AssetTypeAccessibility assetTypeStatus,
            IAssetTypeSchema contractSchema) :
            base("AssetType", name)
        {
            Session = session;
            Id = id;
            Name = name;
            Description = description;
            TypeCategory = typeCategory;
            Accessibility = assetTypeStatus;
            ContractSchema = contractSchema;
            // A null session passes a null log into the ContextLogger instead of failing here. The
            // logger is tagged with the id, not the display name.
            Trace = new ContextLogger(session?.Log, id);
            Trace.Debug("Asset Type Created.");
        }

        public string Id { get; }

        public string Name { get; }

        public string Description { get; }

        public ICollectorSessionInformation Session { get; }

        /// <summary>
        /// Subclasses log through this; the first entry written is the creation message from the
        /// constructor.
        /// </summary>
        protected ITrace Trace { get; }

        public IAssetTypeCategoryInformation TypeCategory { get; }

        public AssetTypeAccessibility Accessibility { get; }

        public IAssetTypeSchema ContractSchema { get; }


        public abstract Task<IAssetAdaptor> MakeAsync<T>(
            T config,
            IProgress<IProgressDetails> progress, 
            CancellationToken cancellationToken);
    }
}
