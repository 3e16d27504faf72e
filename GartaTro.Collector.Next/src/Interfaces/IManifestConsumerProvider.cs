/*
 * Keeps a registry of manifest consumer types and builds consumers from them. Register adds a
 * type, and the type list and GetManifestConsumerType look types up. The first two Make overloads
 * select the type by name and take a JSON config, with or without progress as a double. The
 * generic Make method takes only a typed config and reports IProgressDetails.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Collector.Next.Interfaces
{
    public interface IManifestConsumerProvider
    {
        void Register(IManifestConsumerType consumerType);

        IEnumerable<IManifestConsumerTypeInformation> ManifestConsumerTypes { get; }
        IManifestConsumerTypeInformation GetManifestConsumerType(string name);
        Task<IManifestConsumer> MakeManifestConsumer(string manifestConsumerTypeName, JObject config, CancellationToken cancellationToken);
        Task<IManifestConsumer> MakeManifestConsumer(string manifestConsumerTypeName, JObject config, System.IProgress<double> progress, CancellationToken cancellationToken);
        Task<IManifestConsumer> MakeManifestConsumerAsync<TConfig>(TConfig config, System.IProgress<GartaTro.Collector.Common.Interfaces.IProgressDetails> progress, CancellationToken cancellationToken);
    }
}
