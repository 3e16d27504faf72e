/*
 * Base class giving WMI models a ManagementScope, which Ignore excludes from property mapping.
 */
using System.Management;

namespace GartaTro.AssetType.SqlServer.WmiHelper
{
    public class WMIInstance
    {
        [Attributes.Ignore]
        public ManagementScope Scope { get; set; }
    }
}
