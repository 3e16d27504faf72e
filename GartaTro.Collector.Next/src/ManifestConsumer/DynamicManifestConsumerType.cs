/*
 * Describes a manifest consumer type whose identity, flags and contract schema are read from the
 * [AdaptorConfig] attribute on T, and builds T instances on demand. MakeAsync creates T through
 * its constructor that takes this type and the config. It then awaits T's public Initialize
 * method, if there is one, passing the progress reporter and the cancellation token. Exceptions
 * wrapped by reflection or tasks are unwrapped so callers see the underlying exception.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;

namespace GartaTro.Collector.Next.ManifestConsumer
{
    public class DynamicManifestConsumerType<T> : ManifestConsumerTypeBase
    {
        private static ManifestConsumerTypeAccessibility TranslateFlags(AdaptorFlag flags)
        {
            // Enabled is always set, and the other bits are added on top. For example, Hidden |
            // DoNotRegister yields Enabled | Hidden | Disabled, since DoNotRegister and Disabled
            // map to the same bit.
            var access = ManifestConsumerTypeAccessibility.Enabled;
            if ((flags & AdaptorFlag.Hidden) != 0)
                access |= ManifestConsumerTypeAccessibility.Hidden;
            if ((flags & AdaptorFlag.Disabled) != 0)
                access |= ManifestConsumerTypeAccessibility.Disabled;
            if ((flags & AdaptorFlag.DoNotRegister) != 0)
                access |= ManifestConsumerTypeAccessibility.Disabled;
            if ((flags & AdaptorFlag.Internal) != 0)
                access |= ManifestConsumerTypeAccessibility.Internal;

            return access;
        }

        private static IManifestConsumerCategoryInformation LookupCategory(String categoryId)
        {
            return null;
        }

        /// <summary>
        /// Read afresh on every access, so the base constructor call queries the attribute once per
        /// argument; a type without the attribute fails with an InvalidOperationException that
        /// names it.
        /// </summary>
        private static AdaptorConfigAttribute Config => typeof(T).GetCustomAttribute<AdaptorConfigAttribute>()
            ?? throw new InvalidOperationException($"{typeof(T).FullName} has no [AdaptorConfig]");

        /// <summary>
        /// Takes id, name, description, category, flags and the contract schema (ConfigType,
        /// InformationType, CommitOptionsType) from T's [AdaptorConfig].
        /// </summary>
        public DynamicManifestConsumerType(ICollectorSessionInformation session)
            : base(session, Config.Id, Config.Name, Config.Description, LookupCategory(Config.CategoryId), TranslateFlags(Config.Flags),
                Config.Contract.ToObject<ManifestConsumerTypeSchema>())
        {
        }

        public override async Task<IManifestConsumer> MakeAsync<TConfig>(TConfig config, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            var type = typeof(T);
            var initMethod = type.GetMethod("Initialize");

            try
            {
                var consumer = (T)Activator.CreateInstance(type, this, config);
                if (initMethod != null && !initMethod.IsAbstract)
                {
                    // Initialize must return something awaitable, because its result is awaited
                    // through dynamic.
                    await (dynamic)initMethod.Invoke(consumer, new object[] { progress, cancellationToken });
                }

                // Yields null when T does not implement IManifestConsumer.
                return consumer as IManifestConsumer;
            }
            catch (AggregateException ex)
            {
                if (ex.InnerException != null)
                    throw ex.InnerException;
                throw;
            }
            catch (TargetInvocationException ex)
            {
                if (ex.InnerException != null)
                {
                    // Constructor or Initialize failures arrive wrapped in a
                    // TargetInvocationException, possibly around an AggregateException, so up to
                    // two layers are removed.
                    if (ex.InnerException is AggregateException aex && aex.InnerException != null)
                        throw aex.InnerException;
                    throw ex.InnerException;
                }
                throw;
            }
        }
    }
}
