/*
 * Builds an asset type from the [AdaptorConfig] attribute on adaptor class T, then creates
 * adaptors from T. MakeAsync finds T's public Make and Initialize methods by reflection. A static
 * Make is invoked and its awaited result is returned. Otherwise T is constructed with this type
 * and the config; when Initialize exists and is not abstract, it is invoked and awaited first.
 * Exceptions wrapped by reflection or tasks are unwrapped before being rethrown.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Telemetry;

namespace GartaTro.Collector.Next.AssetType
{
    public class DynamicAssetType<T> : AssetTypeBase
    {
        /// <summary>
        /// Maps adaptor flags to accessibility bits. Disabled and DoNotRegister both yield
        /// Disabled, and UsesUsernameAndPassword and ProxyAdaptor are dropped. Example:
        /// Hidden|DoNotRegister (1+8=9) becomes Hidden|Disabled (2+1=3).
        /// </summary>
        private static AssetTypeAccessibility TranslateFlags(AdaptorFlag flags)
        {
            AssetTypeAccessibility accessibility = AssetTypeAccessibility.Enabled;

            if ((flags & AdaptorFlag.Hidden) != 0)
                accessibility |= AssetTypeAccessibility.Hidden;

            if ((flags & AdaptorFlag.Disabled) != 0)
                accessibility |= AssetTypeAccessibility.Disabled;

            if ((flags & AdaptorFlag.DoNotRegister) != 0)
                accessibility |= AssetTypeAccessibility.Disabled;

            if ((flags & AdaptorFlag.Internal) != 0)
                accessibility |= AssetTypeAccessibility.Internal;

            return accessibility;
        }

        private static IAssetTypeCategoryInformation LookupCategory(string categoryId)
        {
            return null;
        }

        /// <summary>
        /// This is evaluated on each access, so the constructor reflects over T once per argument.
        /// If T lacks the attribute, construction fails with InvalidOperationException.
        /// </summary>
        private static AdaptorConfigAttribute Config => typeof(T).GetCustomAttribute<AdaptorConfigAttribute>()
            ?? throw new InvalidOperationException($"{typeof(T).FullName} has no [AdaptorConfig]");

        /// <summary>
        /// Takes id, name, description, category, flags and the contract schema (ConfigClass,
        /// InformationClass, GatherTypes, QueryTypes) from T's [AdaptorConfig].
        /// </summary>
        public DynamicAssetType(ICollectorSessionInformation session)
            : base(session, Config.Id, Config.Name, Config.Description, LookupCategory(Config.CategoryId), TranslateFlags(Config.Flags),
                Config.Contract.ToObject<AssetTypeSchema>())
        {
        }

        public override async Task<IAssetAdaptor> MakeAsync<TConfig>(
            TConfig config, 
            IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken)
        {
            Type type = typeof (T);

            // Both lookups match public methods by name alone. An overloaded Make or Initialize
            // makes GetMethod throw AmbiguousMatchException, which happens before the try block.
            var instantiatorMethod = type.GetMethod("Make");
            var initializeMethod = type.GetMethod("Initialize");

            try
            {
                // A static Make takes precedence; an instance method named Make falls through to
                // the constructor path.
                if (instantiatorMethod != null && instantiatorMethod.IsStatic)
                {
                    Trace.Debug("DEV WARNING: static Make is obsolete. Please implement InitializationCallback instead.");

                    // Make receives this asset type, the config, a one-step progress wrapper and
                    // the token, and must return something awaitable. The awaited result is
                    // converted to IAssetAdaptor at runtime.
                    dynamic task = instantiatorMethod
                        .Invoke(null, new object[] {this, config, new StepProgressHandler(progress, 1, Trace).NextStepProgressDouble(), cancellationToken});

                    dynamic result = await task;

                    var adapter = result;

                    return adapter;
                }
                else
                {
                    var parameters = new object[] {this, config};

                    // T needs a public constructor that accepts the asset type and the config;
                    // otherwise Activator throws MissingMethodException.
                    T instance = (T) Activator.CreateInstance(type, parameters);

                    // Without a usable Initialize, the instance is returned at once. If T does not
                    // implement IAssetAdaptor, the result is null.
                    if (initializeMethod == null || initializeMethod.IsAbstract)
                        return instance as IAssetAdaptor;

                    else
                    {
                        // Initialize receives the raw progress, not a step wrapper. Its awaited
                        // result is only logged.
                        dynamic task = initializeMethod
                            .Invoke(instance, new object[] {progress, cancellationToken});

                        dynamic result = await task;

                        var message = $"Asset Type Adaptor for {Name} instantiated.";
                        Trace.Info(result != null
                            ? $"{message} Information: {result}"
                            : message + " No connection Information available");
                        
                        return instance as IAssetAdaptor;
                    }
                }
            }
            catch (AggregateException exception)
            {
                // Rethrows only the first inner exception and drops any others in the aggregate.
                Trace.Error("Failed to Instantiate Asset Type", exception);
                if (exception.InnerException != null)
                    throw exception.InnerException;
                throw;
            }
            catch (System.Reflection.TargetInvocationException exception)
            {
                // Invoke wraps exceptions thrown synchronously by Make, Initialize or T's
                // constructor. This removes that layer, plus one AggregateException layer beneath
                // it if present.
                Trace.Error("Failed to Instantiate Asset Type", exception);
                if (exception.InnerException != null)
                {
                    if (exception.InnerException is AggregateException && exception.InnerException.InnerException != null)
                        throw exception.InnerException.InnerException;

                    throw exception.InnerException;
                }
                
                throw;
            }
            catch (OperationCanceledException)
            {
                // Cancellation is logged at info level rather than as an error, and rethrown
                // unchanged.
                Trace.Info("Asset Type instantiation was Cancelled by caller");
                throw;
            }
            catch (Exception exception)
            {
                Trace.Error("Failed to Instantiate Asset Type", exception);
                throw;
            }
        }
    }
}
