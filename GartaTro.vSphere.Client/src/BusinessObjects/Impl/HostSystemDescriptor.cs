/*
 * Describes the HostSystem entity type: its name plus the host properties to request. These cover
 * hardware, configuration, runtime, compliance and remediation state, and the linked datastores,
 * networks and virtual machines. Each read of ChildPropertyNames builds a new array.
 */
namespace GartaTro.vSphere.Client.BusinessObjects.Impl
{
    public class HostSystemDescriptor : IManagedEntityDescriptor
    {
        public string Name => "HostSystem";

        public string[] ChildPropertyNames => new[]
        {
            "answerFileValidationResult",
            "answerFileValidationState",
            "capability",
            "complianceCheckResult",
            "complianceCheckState",
            "config",
            "configManager",
            "datastore",
            "datastoreBrowser",
            "hardware",
            "licensableResource",
            "network",
            "precheckRemediationResult",
            "remediationResult",
            "remediationState",
            "runtime",
            "summary",
            "systemResources",
            "vm",
        };
    }
}
