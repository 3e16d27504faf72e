/*
 * Models one row of the FilestreamSettings WMI class, holding an instance's access level,
 * RsFxVersion and instance name as strings.
 */
using GartaTro.AssetType.SqlServer.WmiHelper.Attributes;

namespace GartaTro.AssetType.SqlServer.WmiHelper.Models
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
