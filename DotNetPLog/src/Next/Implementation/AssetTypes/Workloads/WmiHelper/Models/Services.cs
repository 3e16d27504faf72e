/*
 * Maps SqlService WMI rows to a service type typed as ServiceType, the service and display names,
 * and a process id and state, the last two kept as text.
 */
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.WmiHelper.Attributes;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads.WmiHelper.Models
{
    [ClassProperty(Name = "SqlService")]
    public class Services : WMIInstance
    {
        [NameProperty("SQLServiceType")]
        public ServiceType Service { get; set; }
        [NameProperty("ServiceName")]
        public string Name { get; set; }
        [NameProperty("DisplayName")]
        public string DisplayName { get; set; }
        [NameProperty("ProcessId")]
        public string ProcessId { get; set; }
        [NameProperty("State")]
        public string State { get; set; }
    }
}
