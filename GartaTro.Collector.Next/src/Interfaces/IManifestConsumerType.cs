/*
 * A registered consumer type, i.e. its description plus the factory that makes its consumers; the
 * session registry and ManifestConsumerTypeBase use it.
 */
namespace GartaTro.Collector.Next.Interfaces
{
    public interface IManifestConsumerType : IManifestConsumerTypeInformation, IManifestConsumerFactory
    {
    }
}
