/*
 * Describes an asset type and turns a configuration into a working adaptor. AssetTypeBase holds
 * the fixed descriptive data and a per-type logger, and leaves MakeAsync to subclasses. The schema
 * classes record which config, information, gather and query types an asset type uses, in a shape
 * Json.NET can serialize. DynamicAssetType<T> builds the adaptor by reflection on T. It prefers a
 * static Make method, otherwise constructs T and awaits its Initialize, and unwraps reflection and
 * task wrapper exceptions so callers see the original failure.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Collector.Common.Helper;
using Collector.Common.Interfaces;
using Collector.Common.Progress;
using Collector.Common.Trace;
using Collector.Next.Interfaces;
using Newtonsoft.Json;

namespace Collector.Next.AssetType
{
    public abstract class AssetTypeBase : RuntimeObjectBase, IAssetType
    {
        protected AssetTypeBase(ICollectorSessionInformation session, string id, string name, string description,
            IAssetTypeCategoryInformation typeCategory, AssetTypeAccessibility assetTypeStatus,
            IAssetTypeSchema contractSchema) : base("AssetType", name)
        {
            Session = session;
            Id = id;
            Name = name;
            Description = description;
            TypeCategory = typeCategory;
            Accessibility = assetTypeStatus;
            ContractSchema = contractSchema;
            // Trace is assigned before its first use on the next line; a null session passes a
            // null log into ContextLogger, which is tagged with the type id.
            Trace = new ContextLogger(session?.Log, id);
            Trace.Debug("Asset Type Created.");
        }

        public string Id { get; }
        public string Name { get; }
        public string Description { get; }
        public ICollectorSessionInformation Session { get; }
        protected ITrace Trace { get; }
        public IAssetTypeCategoryInformation TypeCategory { get; }
        public AssetTypeAccessibility Accessibility { get; }
        public IAssetTypeSchema ContractSchema { get; }

        public abstract Task<IAssetAdaptor> MakeAsync<T>(T config, IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken);
    }

    public class AssetTypeSchema : IAssetTypeSchema
    {
        public Type ConfigClass { get; set; }
        public Type InformationClass { get; set; }

        /// <summary>
        /// Json.NET cannot create interface-typed list elements, so each element is read through
        /// ConcreteTypeConverter with the concrete AssetTypeGatherSchema; QueryTypes below does the
        /// same with AssetTypeQuerySchema.
        /// </summary>
        [JsonProperty(ItemConverterType = typeof(Common.ConcreteTypeConverter<AssetTypeGatherSchema>))]
        public IEnumerable<IAssetTypeGatherSchema> GatherTypes { get; set; }

        [JsonProperty(ItemConverterType = typeof(Common.ConcreteTypeConverter<AssetTypeQuerySchema>))]
        public IEnumerable<IAssetTypeQuerySchema> QueryTypes { get; set; }
    }

    public class AssetTypeGatherSchema : IAssetTypeGatherSchema
    {
        public string GatherType { get; set; }
        public Type OptionsClass { get; set; }
    }

    public class AssetTypeQuerySchema : IAssetTypeQuerySchema
    {
        public string QueryType { get; set; }
        public Type OptionsClass { get; set; }
        public Type ResultClass { get; set; }
    }

    public class DynamicAssetType<T> : AssetTypeBase
    {
        /// <summary>
        /// Starts from Enabled and ORs in one accessibility bit per adaptor flag; DoNotRegister and
        /// Disabled both map to Disabled, so Hidden|DoNotRegister yields Enabled|Hidden|Disabled.
        /// </summary>
        private static AssetTypeAccessibility TranslateFlags(AdaptorFlag flags)
        {
            AssetTypeAccessibility returnThis = AssetTypeAccessibility.Enabled;

            if ((flags & AdaptorFlag.Hidden) != 0) returnThis |= AssetTypeAccessibility.Hidden;
            if ((flags & AdaptorFlag.Disabled) != 0) returnThis |= AssetTypeAccessibility.Disabled;
            if ((flags & AdaptorFlag.DoNotRegister) != 0) returnThis |= AssetTypeAccessibility.Disabled;

            if ((flags & AdaptorFlag.Internal) != 0) returnThis |= AssetTypeAccessibility.Internal;

            return returnThis;
        }

        private static IAssetTypeCategoryInformation LookupCategory(string categoryId)
        {
            return null;
        }

        /// <summary>
        /// T must either expose a public static Make(assetType, config, progress, token) returning
        /// an awaitable adaptor, or a public constructor taking (assetType, config); Initialize, if
        /// present, is called as Initialize(progress, token) on the new instance.
        /// </summary>
        public override async Task<IAssetAdaptor> MakeAsync<TConfig>(TConfig config, IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken)
        {
            T instance;
            Type thisType = typeof(T);
            var staticMakeInfo = thisType.GetMethod("Make");
            var initialiseInfo = thisType.GetMethod("Initialize");
            try
            {
                if (staticMakeInfo != null && staticMakeInfo.IsStatic)
                {
                    Trace.Debug("DEV WARNING: static Make is obsolete. Please implement InitializationCallback instead.");
                    // The progress given to Make is wrapped in a one-step StepProgressHandler; the
                    // dynamic await accepts whatever awaitable Make returns, and a result that
                    // does not cast to IAssetAdaptor throws InvalidCastException, which is logged
                    // and rethrown below.
                    dynamic reply = await (dynamic) staticMakeInfo.Invoke(null,
                        new object[] {this, config, new StepProgressHandler(progress, 1, Trace).NextStepProgressDouble(), cancellationToken});
                    IAssetAdaptor reply2 = (IAssetAdaptor) reply;

                    return reply2;
                }

                instance = (T) Activator.CreateInstance(thisType, new object[] {this, config});

                // An abstract Initialize is skipped; whatever the awaited call yields is only
                // logged, and a T that does not implement IAssetAdaptor makes the method return
                // null.
                if (initialiseInfo != null && !initialiseInfo.IsAbstract)
                {
                    dynamic reply = await (dynamic) initialiseInfo.Invoke(instance, new object[] {progress, cancellationToken});
                    Trace.Info(
                        $"Asset Type Adaptor for {Name} instantiated." + (reply != null
                            ? $" Information: {reply}"
                            : " No connection Information available"));
                    return instance as IAssetAdaptor;
                }
                else
                {
                    return instance as IAssetAdaptor;
                }
            }
            catch (AggregateException e)
            {
                Trace.Error("Failed to Instantiate Asset Type", e);
                if (e.InnerException != null) throw e.InnerException;
                throw;
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                // Invoke and Activator.CreateInstance wrap exceptions thrown synchronously by
                // Make, Initialize or the constructor; they are unwrapped, through one
                // AggregateException layer, so the caller sees the original exception type.
                Trace.Error("Failed to Instantiate Asset Type", e);
                if (e.InnerException != null)
                {
                    if (e.InnerException is AggregateException && e.InnerException.InnerException != null)
                        throw e.InnerException.InnerException;
                    throw e.InnerException;
                }

                throw;
            }
            catch (OperationCanceledException)
            {
                // Cancellation that surfaces from an awaited task lands here and is logged at
                // Info, not Error; one thrown synchronously inside Invoke goes through the
                // TargetInvocationException branch instead.
                Trace.Info("Asset Type instantiation was Cancelled by caller");
                throw;
            }
            catch (Exception e)
            {
                Trace.Error("Failed to Instantiate Asset Type", e);
                throw;
            }
        }
    }
}
