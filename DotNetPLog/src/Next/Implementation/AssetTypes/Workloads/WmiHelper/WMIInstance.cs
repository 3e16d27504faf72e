/*
 * Base for WMI models that carries a ManagementScope, marked Ignore so it is not mapped as a WMI
 * property.
 */
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.WmiHelper.Attributes;
using System.Dynamic;
using System.Management;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads.WmiHelper
{
    public class WMIInstance
    {
        [Ignore]
        public ManagementScope Scope { get; set; }
    }
}
