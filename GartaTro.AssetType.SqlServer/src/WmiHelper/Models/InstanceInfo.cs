/*
 * Holds one service name mapped from ServiceName; it has no WMIInstance base and no Scope.
 */
using GartaTro.AssetType.SqlServer.WmiHelper.Attributes;

namespace GartaTro.AssetType.SqlServer.WmiHelper.Models
{
    public class InstanceInfo
    {
        public InstanceInfo()
        {

        }

        [NameProperty("ServiceName")] public string Name { get; set; }
    }
}
