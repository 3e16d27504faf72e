/*
 * Written for this build from its callers (session registry, ManifestConsumerTypeBase): a
 * registered consumer type, i.e. its description plus the factory that makes its consumers.
 */
namespace GartaTro.Collector.Next.Interfaces
{
    public interface IManifestConsumerType : IManifestConsumerTypeInformation, IManifestConsumerFactory
    {
    }
}
