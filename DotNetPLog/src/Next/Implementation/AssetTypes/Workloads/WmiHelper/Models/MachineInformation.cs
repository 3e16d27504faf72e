/*
 * Maps Win32_ComputerSystem in root\CimV2 to the machine name, DNS host name and caption; unlike
 * the other models it names its namespace and does not derive from WMIInstance.
 */
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.WmiHelper.Attributes;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads.WmiHelper.Models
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
