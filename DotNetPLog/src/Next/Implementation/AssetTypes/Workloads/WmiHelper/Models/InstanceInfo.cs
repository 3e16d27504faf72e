/*
 * Holds a service name bound to the ServiceName WMI property, with no class name attribute.
 */
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.WmiHelper.Attributes;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads.WmiHelper.Models
{
    public class InstanceInfo
    {
        [NameProperty("ServiceName")]
        public string Name { get; set; }
    }
}
