/*
 * Builds the storage part of the inventory by running shell commands on the remote host and
 * linking their results together. FindDevices drives a fixed sequence: sysfs, virtualisation
 * check, device-mapper links, LVM, swaps, block devices, partition references, Xen storage
 * repositories, multipath, slave links, mounted file systems and finally capacity. One dictionary
 * of device references, keyed by several names for the same device (short name, /dev path,
 * /dev/mapper name), lets later steps find the SysBlockDevice or partition objects built earlier
 * and change their Used and flag fields in place. Used capacity comes from LVM volumes or Xen
 * repository utilisation, and otherwise from disk read/write counters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Ssh.Client;
using GartaTro.AssetType.Ssh.Configuration;
using SshConfig = GartaTro.AssetType.Ssh.Configuration.SshConfig;
using GartaTro.AssetType.Ssh.DataModel;
using GartaTro.AssetType.Ssh.DataModel.Disk;
using GartaTro.AssetType.Ssh.DataModel.DataModels.Disk;

namespace GartaTro.AssetType.Ssh
{
    #region Ssh Adaptor
    [AdaptorConfig("SSH", "GartaTro.AssetType.Ssh","GartaTro Collector asset type collector implementation for Ssh",
        AdaptorFlag.Default, null, @"{
            'ConfigClass': 'GartaTro.AssetType.Ssh.Configuration.SshConfig, GartaTro.AssetType.Ssh, Version=1.0.0.0', 
            'GatherTypes': [
                { 'GatherType': 'config', 'OptionsClass': null },
                { 'GatherType': 'command', 'OptionsClass': 'GartaTro.Ssh.Client.ISshCommand, GartaTro.Ssh.Client, Version=2.0.0.2' }
            ],
            'QueryTypes':[
                {
                    'QueryType': 'command', 
                    'OptionsClass': 'GartaTro.Ssh.Client.ISshCommand, GartaTro.Ssh.Client, Version=2.0.0.2',
                    'ResultClass': 'System.String'
                },
                {
                    'QueryType': 'inventory', 
                    'OptionsClass': null,
                    'ResultClass': 'GartaTro.AssetType.Ssh.DataModel.SshInformation, GartaTro.AssetType.Ssh.DataModel, Version=1.0.0.0'
                },
                {
                    'QueryType':'performance', 
                    'OptionsClass': 'GartaTro.AssetType.Ssh.DataModel.GPU.SshPerformanceOptions, GartaTro.AssetType.Ssh.DataModel, Version=1.0.0.0',
                    'ResultClass': 'GartaTro.AssetType.Ssh.DataModel.GPU.GPUPerformanceHistory, GartaTro.AssetType.Ssh.DataModel, Version=1.0.0.0'
                }
            ]
        }"
        )]
    public partial class SshAdaptor : AssetAdaptorBase
    {
        /// <summary>
        /// Capturing inventory calling the different devices for specific information that is gathered
        /// </summary>
        private readonly SshInformation _info;
        private readonly SshConfig _config;
        private const double AcceptableDoublePrecisionErrorRange = 0.0001f;
        
        // Each step depends on earlier ones: the reference dictionary from ParseLvm is extended by
        // the block and partition steps, and the flags set by the Xen and slave steps steer how
        // capacity is counted at the end.
        private async Task FindDevices(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            var sysBlockDevices = new List<SysBlockDevice>();

            // The sysfs mount point found here is the root of the block device listing read in
            // ParseSysBlockDevices.
            var sysfs = await FindSysfs(progress, cancellationToken);

            // verify if this is a virtual machine
            _info.IsVirtual = await CheckIfVirtual(progress, cancellationToken);
            // The soft links are only used later, when resolving mounted file systems.
            var devMapperSoftLinks = await ParseDevMapper(progress, cancellationToken);

            //do lvm parsing here
            var (deviceReference, dmLvms, groups) = await ParseLvm(progress, cancellationToken);
            
            // find swap partitions
            var mountAndSwaps = await ParseSwaps(dmLvms, progress, cancellationToken);

            // find block devices
            sysBlockDevices = await ParseSysBlockDevices(sysfs, dmLvms, deviceReference, progress, cancellationToken);

            // Without block devices there is nothing to size, so StorageInformation is also left
            // unset here.
            if (sysBlockDevices == null || sysBlockDevices.Count == 0)
                return;

            // Must run after ParseSysBlockDevices and before slave marking and capacity, because
            // both look up partitions by name in this same dictionary.
            AddDeviceReferenceForPartitions(sysBlockDevices, deviceReference);
            
            // Devices marked XenSr here get their Used from the repository, and the LVM capacity
            // step then skips adding volume usage to them, so this must come before
            // CalculateUsedCapacity.
            await CheckXenSRs(sysBlockDevices, progress, cancellationToken);
            var powerPathConfig = await GetPowerPathConfig(progress, cancellationToken);
            var multipath = await ParseMultiPath(sysBlockDevices, progress, cancellationToken);
            // get mounted file system
            MarkDevicesAsSlaves(sysBlockDevices, deviceReference);
            // Mounted file systems are resolved against the references, LVM volumes and multipath
            // data gathered above.
            var mountedFileSystems = await GetLinuxMountedFileSystem(deviceReference, devMapperSoftLinks, dmLvms, multipath,
                sysBlockDevices, progress, cancellationToken);

            // Runs last because it needs the volume groups, the full reference dictionary and the
            // SingleSlave and Slave links set by MarkDevicesAsSlaves.
            await CalculateUsedCapacity(groups, deviceReference, sysBlockDevices, progress, cancellationToken);
            
            var storageInformation = new SshStorageInformation(_info.HostName)
            {
                SysBlockDevices = sysBlockDevices,
                DevMapperSoftLinks = devMapperSoftLinks,
                Multipath = multipath,
                DeviceReferences = deviceReference,
                DmLvms = dmLvms,
                Groups = groups,
                PowerPathConfig = powerPathConfig,
                LinuxMountedFileSystem = mountedFileSystems
            };
            _info.StorageInformation = storageInformation;
        }

        // Charges LVM logical volume usage to the disks that hold each volume group, then fills in
        // disks still at zero from their IO activity.
        private async Task CalculateUsedCapacity(List<LvmVolumeGroup> groups, Dictionary<string, LinuxDeviceReference> deviceReference, List<SysBlockDevice> sysBlockDevices,
            IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            foreach (var group in groups)
            {
                // A group on one physical volume gets every volume's usage; a group spread over
                // several has its total shared out across them.
                if (group.PhysicalVolumes.Count == 1)
                {
                    ProcessForSinglePV(group, deviceReference, sysBlockDevices);
                }
                else
                {
                    ProcessForMultiplePV(group, deviceReference, sysBlockDevices);
                }
            }
            await UpdateDisksWithNoCapacity(sysBlockDevices, progress, cancellationToken);
        }
        
        // For each logical volume the usage is its Used value, or its whole Size when Used is 0,
        // and it is added to the disk behind the group's only physical volume.
        private static void ProcessForSinglePV(LvmVolumeGroup group, Dictionary<string, LinuxDeviceReference> deviceReference, 
            List<SysBlockDevice> sysBlockDevices)
        {
            var pv = group.PhysicalVolumes[0];
            var physicalVolumeDeviceReference = 
                (deviceReference.ContainsKey(pv.Name)) ? deviceReference[pv.Name] : null;

            foreach (var lv in group.LogicalVolumes)
            {
                var used = (lv.Used == 0) ? lv.Size : lv.Used;
                // Caps at the physical volume total whenever the usage exceeds it; e.g. Size 500,
                // Used 100, pv.Total 400 gives 100.
                if (pv.Total > 0 && used > pv.Total)
                    used = pv.Total;
                // This returns from the method, so a physical volume with no reference leaves
                // every logical volume of the group uncounted.
                if (physicalVolumeDeviceReference == null)
                    return;
                // For a partition the usage is charged to its parent disk, found by matching the
                // partition's ParentDevice to a device name; Accounted partitions add nothing.
                if (physicalVolumeDeviceReference.Partition != null)
                {
                    if (!physicalVolumeDeviceReference.Partition.Accounted)
                    {
                        var d = sysBlockDevices.FirstOrDefault(sysBlockDevice =>
                            sysBlockDevice.Device == physicalVolumeDeviceReference.Partition.ParentDevice);
                        if (d != null)
                        {
                            d.Used += used;
                            d.PartitionOrLvmHasFileSystem = true;
                            d.IsPhysicalVolume = true;
                        }
                    }
                }
                else if (physicalVolumeDeviceReference.SysBlockDevice != null)
                {
                    // A reference flagged DmMapper means the volume was known by its /dev/mapper
                    // name, so the device is told to report that name.
                    if (physicalVolumeDeviceReference.DmMapper)
                        physicalVolumeDeviceReference.SysBlockDevice.UseDmName = true;
                    physicalVolumeDeviceReference.SysBlockDevice.IsPhysicalVolume = true;
                    // Xen repository devices already carry the repository utilisation, so LVM
                    // usage is not added on top.
                    if (!physicalVolumeDeviceReference.SysBlockDevice.XenSr)
                    {
                        physicalVolumeDeviceReference.SysBlockDevice.Used += used;
                        physicalVolumeDeviceReference.SysBlockDevice.PartitionOrLvmHasFileSystem = true;
                        // With exactly one underlying device, that device gets the same usage so
                        // both the mapped device and its backing disk show it.
                        if (physicalVolumeDeviceReference.SysBlockDevice.SingleSlave != null)
                        {
                            physicalVolumeDeviceReference.SysBlockDevice.SingleSlave.Used += used;
                            physicalVolumeDeviceReference.SysBlockDevice.SingleSlave.PartitionOrLvmHasFileSystem =
                                true;
                        }
                    }
                }
            }
        }

        // Sums usage over all logical volumes, then hands it out to the physical volumes in list
        // order, each taking at most its allocated space (Total minus Free).
        private static void ProcessForMultiplePV(LvmVolumeGroup group, Dictionary<string, LinuxDeviceReference> deviceReference, 
            List<SysBlockDevice> sysBlockDevices)
        {
            ulong total = 0;

            foreach (var lv in group.LogicalVolumes)
            {
                var used = (lv.Used == 0) ? lv.Size : lv.Used;
                total += used;
            }

            // Example: volumes using 300 and 200 give 500; a volume with 400 allocated takes 400,
            // the next with 250 takes the remaining 100, and a third with 50 takes 0.
            var spaceUsed = total;
            foreach (var pv in group.PhysicalVolumes)
            {
                var size = pv.Total - pv.Free;
                {
                    var q = spaceUsed;
                    if (q > size)
                        q = size;
                    spaceUsed -= q;
                    // Once the total has run out, a physical volume is charged its own allocated
                    // size instead of zero, so the third volume above is still charged 50.
                    if (q == 0)
                        q = size;
                    // The share is subtracted before this lookup, so a physical volume with no
                    // reference still uses up part of the total.
                    if (deviceReference.ContainsKey(pv.Name))
                    {
                        var physicalVolDeviceReference = deviceReference[pv.Name];
                        if (physicalVolDeviceReference.Partition != null)
                        {
                            if (!physicalVolDeviceReference.Partition.Accounted)
                            {
                                var d = sysBlockDevices.FirstOrDefault(sysBlockDevice =>
                                    sysBlockDevice.Device == physicalVolDeviceReference.Partition.ParentDevice);
                                if (d != null)
                                {
                                    d.Used += q;
                                    d.PartitionOrLvmHasFileSystem = true;
                                    d.IsPhysicalVolume = true;
                                }
                            }
                        }
                        else if (physicalVolDeviceReference.SysBlockDevice != null)
                        {
                            if (physicalVolDeviceReference.DmMapper)
                                physicalVolDeviceReference.SysBlockDevice.UseDmName = true;
                            physicalVolDeviceReference.SysBlockDevice.IsPhysicalVolume = true;
                            if (!physicalVolDeviceReference.SysBlockDevice.XenSr)
                            {
                                physicalVolDeviceReference.SysBlockDevice.PartitionOrLvmHasFileSystem = true;
                                physicalVolDeviceReference.SysBlockDevice.Used += q;
                                if (physicalVolDeviceReference.SysBlockDevice.SingleSlave != null)
                                {
                                    physicalVolDeviceReference.SysBlockDevice.SingleSlave.PartitionOrLvmHasFileSystem =
                                        true;
                                    physicalVolDeviceReference.SysBlockDevice.SingleSlave.Used += q;
                                }
                            }
                        }
                    }
                }
            }
        }

        // Marks a disk as fully used when it shows no usage yet but has read or write activity,
        // e.g. Size 2000, Used 0 and 15 reads gives Used 2000.
        private async Task UpdateDisksWithNoCapacity(List<SysBlockDevice> sysBlockDevices,
            IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            foreach (var sysBlockDevice in sysBlockDevices)
            {
                // Skips devices flagged Slave and devices with exactly one slave; a null Slaves
                // list compares as not 1, so devices without slaves are checked.
                if (!sysBlockDevice.Slave &&
                    !(sysBlockDevice.Slaves?.Count == 1) &&
                    sysBlockDevice.Used <= 0)
                {
                    var (readIO, writeIO) = await FetchDiskIOPerformance(sysBlockDevice, sysBlockDevices, progress,
                        cancellationToken);

                    if (readIO > 0 || writeIO > 0)
                    {
                        sysBlockDevice.Used = sysBlockDevice.Size;
                    }
                }
            }
        }

        // Runs over every device's slave names so that the capacity and IO steps can follow
        // parent-to-slave links.
        private void MarkDevicesAsSlaves(List<SysBlockDevice> sysBlockDevices, 
            Dictionary<string, LinuxDeviceReference> deviceReference)
        {
            // mark as slaves
            foreach (var sysBlockDevice in sysBlockDevices)
            {
                if (sysBlockDevice.Slaves != null)
                {
                    foreach (var slave in sysBlockDevice.Slaves)
                    {
                        ProcessSlave(slave, sysBlockDevice, deviceReference);   
                    }
                }
            }
        }

        // A parent with a single slave keeps it as SingleSlave without flagging it, so usage is
        // mirrored onto it; with several slaves each is flagged Slave and collected in
        // SlaveBlockDevices.
        private void ProcessSlave(string slave, 
            SysBlockDevice sysBlockDevice,
            Dictionary<string, LinuxDeviceReference> deviceReference)
        {
            if (deviceReference.ContainsKey(slave))
            {
                var d = deviceReference[slave];
                if (d.SysBlockDevice != null)
                {
                    if (sysBlockDevice.Slaves.Count == 1)
                    {
                        sysBlockDevice.SingleSlave = d.SysBlockDevice;
                    }
                    else
                    {
                        d.SysBlockDevice.Slave = true;

                        if (sysBlockDevice.SlaveBlockDevices == null)
                            sysBlockDevice.SlaveBlockDevices = new List<SysBlockDevice>();
                        sysBlockDevice.SlaveBlockDevices.Add(d.SysBlockDevice);
                    }
                }
                else if (d.Partition != null)
                {
                    // A slave that is a partition only gets its Slave flag set.
                    d.Partition.Slave = true;
                }
            }
            else
            {
                // Slave names missing from the references are logged and otherwise ignored.
                Trace.Error("Unable to locate slave device " + slave);
            }
        }


        // Registers every partition under its short name, its /dev/ name and, when present and not
        // yet taken, its DevPath, each key with its own reference object pointing at the same
        // partition.
        private void AddDeviceReferenceForPartitions(List<SysBlockDevice> sysBlockDevices,
            Dictionary<string, LinuxDeviceReference> deviceReferences)
        {
            if (deviceReferences == null)
                deviceReferences = new Dictionary<string, LinuxDeviceReference>();

            foreach (var sysBlockDevice in sysBlockDevices)
            {
                foreach (var partition in sysBlockDevice.Partitions)
                {
                    var deviceReference = new LinuxDeviceReference
                    {
                        Partition = partition
                    };
                    // Dictionary.Add throws on a duplicate key, so a partition name already in the
                    // references, such as one added by ParseLvm, stops the gather.
                    deviceReferences.Add(partition.Partition, deviceReference);

                    var fullPathReference = new LinuxDeviceReference
                    {
                        Partition = partition
                    };
                    var full = "/dev/" + partition.Partition;
                    deviceReferences.Add(full, fullPathReference);

                    if (!string.IsNullOrWhiteSpace(partition.DevPath))
                    {
                        var devPathReference = new LinuxDeviceReference();
                        devPathReference.Partition = partition;
                        if (!deviceReferences.ContainsKey(partition.DevPath))
                            deviceReferences.Add(partition.DevPath, devPathReference);
                    }
                }
            }
        }

        // Lists the block directory under the sysfs mount, builds a SysBlockDevice per entry and
        // registers each whole disk in the references under its device name, DevPath and
        // /dev/mapper name.
        private async Task<List<SysBlockDevice>> ParseSysBlockDevices(SysFsInfo sysfs,
            Dictionary<string, LvmVolume> dmLvms,
            Dictionary<string, LinuxDeviceReference> deviceReferences,
            IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken)
        {
            var sysBlockDevices = new List<SysBlockDevice>();
            var sysBlockPath = sysfs.MountOn + "/block";
            var sysBlockDir = await ListFolder(sysBlockPath, progress, cancellationToken);
            
            // A failed listing returns null, which FindDevices treats as having no devices.
            if (sysBlockDir == null)
                return null;

            foreach (var entry in sysBlockDir.Where(entry => !string.IsNullOrWhiteSpace(entry) && entry != "." && entry != ".."))
            {
                var sysBlockDevice = await CreateSysBlockDevice(sysfs.MountOn, entry, progress, cancellationToken);
                // Entries for which no device could be built are skipped.
                if (sysBlockDevice == null)
                    continue;

                // Also add to a list of block devices that are mapped by lvm
                if (dmLvms != null && dmLvms.TryGetValue(entry, out var lvm))
                {
                    // A device that is an LVM logical volume is also keyed by its /dev/ path for
                    // later lookups and is kept out of the disk list and the references.
                    if (!dmLvms.ContainsKey("/dev/" + entry)) 
                        dmLvms.Add("/dev/" + entry, lvm);
                }
                else
                {
                    if (deviceReferences == null)
                        deviceReferences = new Dictionary<string, LinuxDeviceReference>();
                    var deviceReference = new LinuxDeviceReference();
                    deviceReference.SysBlockDevice = sysBlockDevice;
                    // As with partitions, Add throws if the device name or DevPath is already a
                    // key.
                    deviceReferences.Add(sysBlockDevice.Device, deviceReference);

                    var devPathReference = new LinuxDeviceReference();
                    devPathReference.SysBlockDevice = sysBlockDevice;
                    deviceReferences.Add(sysBlockDevice.DevPath, devPathReference);

                    if (!string.IsNullOrWhiteSpace(sysBlockDevice.DmName))
                    {
                        // The /dev/mapper alias is flagged DmMapper so that a physical volume
                        // named this way sets UseDmName on the device in the capacity step.
                        var full = "/dev/mapper/" + sysBlockDevice.DmName;
                        var mapperReference = new LinuxDeviceReference();
                        mapperReference.SysBlockDevice = sysBlockDevice;
                        mapperReference.DmMapper = true;
                        deviceReferences.Add(full, mapperReference);
                    }

                    sysBlockDevices.Add(sysBlockDevice);
                }
            }
            return sysBlockDevices;
        }
        
        // Parses xe sr-list output record by record: a line starting with the uuid prefix opens a
        // record, the utilisation line sets its usage, and the sm-config line names the disk it
        // lives on.
        private async Task CheckXenSRs(List<SysBlockDevice> sysBlockDevices, IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken)
        {
            const string uuidro = "uuid ( RO)";
            const string utilized = "physical-utilisation ( RO): ";
            const string smconfig = "sm-config (MRO): ";

            var lines = await GetCommandResultLines("xe sr-list params=all", progress, cancellationToken);
            // A null result leaves every device unchanged.
            if (lines == null)
                return;
            var record = false;
            ulong used = 0;
            IDictionary<string, string> diskById = new Dictionary<string, string>();
            foreach (var line in lines)
            {
                if (!record)
                {
                    if (line.StartsWith(uuidro))
                    {
                        // The by-id link map is built once, on the first repository record, and
                        // only if such a record exists.
                        if (diskById.Count == 0)
                        {
                            await ParseDiskById(diskById, progress, cancellationToken);
                        }
                   
                        record = true;
                        // Usage is reset for each record so one repository's value is not carried
                        // into the next.
                        used = 0;
                    }
                }
                else
                {
                    var u = line.IndexOf(utilized, StringComparison.Ordinal);
                    if (u != -1)
                    {
                        // Takes the text after the last colon; TryParse leaves used at 0 when it
                        // fails, so that repository then reports no usage.
                        if (!ulong.TryParse(line.Split(new []{':'}, StringSplitOptions.RemoveEmptyEntries).Last().Trim(), out used))
                            Trace.Warn("Unexpected format of xe sr-list: " + line);
                    }
                    else
                    {
                        u = line.IndexOf(smconfig, StringComparison.Ordinal);
                        if (u != -1)
                        {
                            // The sm-config value is split on ':' and each trimmed token is tried
                            // as a by-id link name.
                            var subStr = line.Substring(u + smconfig.Length,
                                line.Length - (u + smconfig.Length));
                            var splits = subStr.Split(new []{':'});
                            foreach (var t in splits)
                            {
                                var splitKey = t.Trim();
                                if (diskById.TryGetValue(splitKey, out var type))
                                {
                                    // Only the first device whose DevPath matches the link target
                                    // is updated.
                                    foreach (var sysBlockDevice in sysBlockDevices.Where(sysBlockDevice =>
                                        sysBlockDevice.DevPath == type))
                                    {
                                        sysBlockDevice.PartitionOrLvmHasFileSystem = true;
                                        sysBlockDevice.XenSr = true;
                                        // Utilisation is divided by 512, e.g. 1048576 gives 2048.
                                        sysBlockDevice.Used = used / 512;

                                        if (sysBlockDevice.SingleSlave == null)
                                            break;
                                        sysBlockDevice.SingleSlave.PartitionOrLvmHasFileSystem = true;
                                        sysBlockDevice.SingleSlave.Used = sysBlockDevice.Used;
                                        sysBlockDevice.SingleSlave.XenSr = true;
                                        break;
                                    }

                                    // A match closes the record; while no token matches, the
                                    // record stays open and later lines are still scanned for
                                    // utilisation and sm-config.
                                    record = false;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        // Maps each /dev/disk/by-id link name, prefix removed, to its target, turning a relative
        // target such as ../../sdb into /dev/sdb.
        private async Task ParseDiskById(IDictionary<string, string> diskById, IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken)
        {
            const string diskbyid = "find /dev/disk/by-id -type l -ls";
            const string prev = "../../";

            var lines = await GetCommandResultLines(diskbyid, progress, cancellationToken);

            if (lines == null)
                return;

            foreach (var line in lines)
            {
                var ind = line.IndexOf(" -> ", StringComparison.Ordinal);
                var s = GetDeviceByIdLink(line, ind);
                if (!string.IsNullOrEmpty(s))
                {
                    // Skips the four characters of " -> " to get the link target.
                    var linkTarget = line.Substring(ind + 4, line.Length - (ind + 4));
                    // Add throws if the same link name appears twice.
                    diskById.Add(s, linkTarget.StartsWith(prev) ? ("/dev/" + linkTarget.Substring(prev.Length, linkTarget.Length - prev.Length)) : linkTarget);
                }
            }
        }

        // Walks back from the " -> " separator to the nearest space not preceded by a backslash,
        // treating backslash-escaped spaces as part of the name, and returns the text between them
        // without the by-id prefix.
        private string GetDeviceByIdLink(string line, int indexOfSeperator)
        {
            const string pref = "/dev/disk/by-id/";
            if (indexOfSeperator < 0)
                return null;
            var i = indexOfSeperator - 1;
            if (i < 0)
                return null;
            // When no such space exists the result stays empty, which ParseDiskById skips; a
            // missing or leading separator gives null.
            var s = string.Empty;
            for (var j = i; j >= 0; j--)
            {
                if (line[j] == ' ')
                {
                    if (j == 0 || line[j - 1] != '\\')
                    {
                        var x = line.Substring(j + 1, indexOfSeperator - (j + 1));
                        s = x.StartsWith(pref) ? x.Substring(pref.Length) : x;
                        break;
                    }
                }
            }

            return s;
        }
        
        // Returns the device's own read and write counts and, only when both are zero, the summed
        // counts of its slaves found in the device list, following slaves of slaves recursively.
        private async Task<(ulong readIO, ulong writeIO)> FetchDiskIOPerformance(SysBlockDevice sysBlockDevice, 
            List<SysBlockDevice> sysBlockDevices,
            IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken)
        {
            var (readIO, writeIO) = await GetDiskPerformance(sysBlockDevice, progress, cancellationToken);

            if (readIO == 0 && writeIO == 0 && sysBlockDevice.Slaves != null)
            {
                foreach (var slave in sysBlockDevice.Slaves)
                {
                    // Slaves not in the device list, such as LVM volumes kept out of it, add
                    // nothing.
                    var blockDevice = sysBlockDevices.FirstOrDefault(device => device.Device == slave);
                    if (blockDevice != null)
                    {
                        var (childReadIO, childWriteIO) = await FetchDiskIOPerformance(blockDevice, 
                            sysBlockDevices, 
                            progress, 
                            cancellationToken);
                        readIO += childReadIO;
                        writeIO += childWriteIO;
                    }
                }
            }

            return (readIO, writeIO);
        }
        
        private async Task<(ulong readIO, ulong writeIO)> GetDiskPerformance(SysBlockDevice sysBlockDevice,
            IProgress<IProgressDetails> progress, 
            CancellationToken cancellationToken)
        {
            // Each single quote becomes close-quote, escaped quote, reopen, so a path containing
            // quotes still reaches cat as one quoted argument.
            var statPath = sysBlockDevice.StatPath?.Replace("'", "'\\''");
            // The doubled braces give awk a literal block that prints the first and fifth fields
            // of the stat line, the completed read and write counts.
            var lines = await GetCommandResultLines($"cat '{statPath}' | awk '{{ print $1, $5 }}'", progress, cancellationToken);
            if (lines != null && lines.Length != 0)
            {
                var tokens = lines[0].Split(' ');
                // A field that fails to parse counts as 0, so a malformed stat line reads as no
                // activity.
                ulong.TryParse(tokens[0], out var readIO);
                ulong.TryParse(tokens[1], out var writeIO);
                return (readIO, writeIO);
            }
            
            return (0, 0);
        }
    }
    #endregion
}
