/*
 * Models one row of the SqlService WMI class: a SQL service's type, its service and display names,
 * its process id and its state. The type is mapped onto ServiceType, while the process id and
 * state stay strings.
 */
using GartaTro.AssetType.SqlServer.WmiHelper.Attributes;

namespace GartaTro.AssetType.SqlServer.WmiHelper.Models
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
