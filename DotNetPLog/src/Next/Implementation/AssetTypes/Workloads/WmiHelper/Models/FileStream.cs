/*
 * Maps the FilestreamSettings WMI class to the access level, RsFx version and instance name, all
 * three kept as text.
 */
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.WmiHelper.Attributes;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads.WmiHelper.Models
{
    [ClassProperty(Name = "FilestreamSettings")]
    public class FileStream : WMIInstance
    {
        [NameProperty("AccessLevel")]
        public string AccessLevel { get; set; }
        [NameProperty("RsFxVersion")]
        public string RsFxVersion { get; set; }
        [NameProperty("InstanceName")]
        public string InstanceName { get; set; }
    }
}
