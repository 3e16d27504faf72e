/*
 * Describes a registered consumer type: its id, name, description, category and accessibility, the
 * schema of its config, information and commit-options types, and its session.
 */
using GartaTro.Collector.Common.Interfaces;

namespace GartaTro.Collector.Next.Interfaces
{
    public interface IManifestConsumerTypeInformation : GartaTro.Collector.Common.Interfaces.INextRuntimeObject
    {
        string Id { get; }
        string Name { get; }
        string Description { get; }
        IManifestConsumerCategoryInformation Category { get; }
        ManifestConsumerTypeAccessibility Accessibility { get; }
        IManifestConsumerTypeSchema ContractSchema { get; }
        ICollectorSessionInformation Session { get; }
    }
}
