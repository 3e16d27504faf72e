using System;
using System.Xml.Linq;

namespace GartaTro.AssetType.Wmi.DataModel
{
    /// <summary>
    /// One Msvm_VirtualSystemSettingData record of a virtual machine.
    /// </summary>
    public class WmiVmstorageVirtualSystemData
    {
        public string SecureBootTemplateId { get; set; }
    }

    /// <summary>
    /// One Msvm_LogicalDisk record of a virtual machine; its size is BlockSize x NumberOfBlocks bytes.
    /// </summary>
    public class VmLogicalDisk
    {
        public long BlockSize { get; set; }
        public long NumberOfBlocks { get; set; }
    }

    /// <summary>
    /// The Msvm_VirtualHardDiskState instance that GetVirtualHardDiskState returns as embedded
    /// CIM-XML text (INSTANCE / PROPERTY NAME / VALUE).
    /// </summary>
    public class VirtualHardDiskState
    {
        public long FileSize { get; set; }

        public static VirtualHardDiskState Parse(string embeddedInstance)
        {
            var state = new VirtualHardDiskState();
            foreach (var property in XElement.Parse(embeddedInstance).Descendants("PROPERTY"))
            {
                var target = typeof(VirtualHardDiskState).GetProperty((string)property.Attribute("NAME") ?? string.Empty);
                var value = property.Element("VALUE")?.Value;
                if (target != null && value != null)
                {
                    target.SetValue(state, Convert.ChangeType(value, target.PropertyType, System.Globalization.CultureInfo.InvariantCulture));
                }
            }

            return state;
        }

        public override string ToString() => $"FileSize={FileSize}";
    }
}
