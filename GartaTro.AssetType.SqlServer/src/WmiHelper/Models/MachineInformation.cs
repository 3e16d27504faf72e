/*
 * Maps Win32_ComputerSystem in the root\CimV2 namespace to a machine name, a DNS host name and a
 * caption; it is the only model here that names an explicit namespace.
 */
using GartaTro.AssetType.SqlServer.WmiHelper.Attributes;

namespace GartaTro.AssetType.SqlServer.WmiHelper.Models
{
    [ClassProperty(Name = "Win32_ComputerSystem", Namespace = "root\\CimV2")]
    public class MachineInformation
    {
        [NameProperty("Name")]
        public string MachineName { get; set; }

        [NameProperty("DNSHostName")]
        public string ServerName { get; set; }

        [NameProperty("Caption")]
        public string ComputerNamePhysicalNetBIOS { get; set; }
    }
}
