/*
 * Gathers a host's storage snapshot as separate collections: block devices, device-mapper links,
 * multipath entries, LVM volumes and groups, mounted file systems and PowerPath configurations.
 * The constructor only passes its type name and the context to the base class, so every collection
 * stays null until a caller assigns it.
 */
using GartaTro.AssetType.Ssh.DataModel.Disk;
using GartaTro.Collector.Common.Helper;
using System.Collections.Generic;

namespace GartaTro.AssetType.Ssh.DataModel.DataModels.Disk
{
    public class SshStorageInformation : RuntimeObjectBase
    {
        public List<SysBlockDevice> SysBlockDevices { get; set; }
        public IDictionary<string, string> DevMapperSoftLinks { get; set; }
        public IDictionary<string, string> Multipath { get; set; }
        public IDictionary<string, LinuxDeviceReference> DeviceReferences { get; set; }
        public IDictionary<string, LvmVolume> DmLvms { get; set; }
        public List<LvmVolumeGroup> Groups { get; set; }
        public List<LinuxMountedFileSystem> LinuxMountedFileSystem { get; set; }
        public List<PowerPathConfig> PowerPathConfig { get; set; }
        /// <summary>
        /// Passes its own type name to the base class together with the
        /// caller's context.
        /// </summary>
        public SshStorageInformation(string context) : base(nameof(SshStorageInformation), context)
        {
        }
    }
}
