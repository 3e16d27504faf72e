/*
 * Builds a storage inventory of a Linux host by running shell commands over the connector and
 * reading sysfs files, then charges each file system's used space to the device or volume that
 * holds it. ParseLvm and ParseMultiPath build the lookup tables that GetLinuxMountedFileSystem and
 * ParseSwaps take as parameters, so they must run before those methods: device references keyed by
 * /dev/mapper paths, dm-N to logical volume maps, and multipath alias to dm paths.
 * CreateSysBlockDevice builds each block device with its size, device-mapper identity, slaves,
 * partitions and serial number. The methods share state by changing the passed-in SysBlockDevice,
 * LvmVolume and partition objects, adding to their Used counters and setting flags on them. Sizes
 * are kept in 512-byte units throughout.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DataModel = GartaTro.AssetType.Ssh.DataModel;
using GartaTro.AssetType.Ssh.DataModel.Disk;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.AssetType.Ssh.Configuration;
using GartaTro.AssetType.Ssh.DataModel;
using GartaTro.AssetType.Ssh.DataModel.GPU;
using GartaTro.AssetType.Ssh.ConnectorWrappers;
using GartaTro.Ssh.Client;


namespace GartaTro.AssetType.Ssh
{
    public partial class SshAdaptor : AssetAdaptorBase
    {
        /// <summary>
        /// Runs df over local file systems and returns one entry for each mount that is not tmpfs.
        /// It also adds each file system's used space to what it sits on: a logical volume reached
        /// through its dm-N name, the parent disk of a partition, a block device plus one lower
        /// device, or an LVM volume. The device is looked up first by name in deviceReferences,
        /// then through devMapperSoftLinks, then through multiPaths. Returns null, never an empty
        /// list, when the command gives no output or no mounts remain.
        /// </summary>
        private async Task<List<LinuxMountedFileSystem>> GetLinuxMountedFileSystem(
            Dictionary<string, LinuxDeviceReference> deviceReferences,
            IDictionary<string, string> devMapperSoftLinks,
            Dictionary<string, LvmVolume> dmLvm,
            IDictionary<string, string> multiPaths,
            List<SysBlockDevice> sysBlockDevices,
            IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken)
        {
            var mounted = new List<LinuxMountedFileSystem>();

            const string devMapperPrefix = "/dev/mapper/";
            // Soft link targets of the form /dev/mapper/dm-N are retried as /dev/dm-N when the
            // target itself is not a known reference.
            const string devMapperDm = "/dev/mapper/dm-";

            // -l limits the output to local file systems, -P keeps each entry on one line and -T
            // adds the type column, so the fields are Filesystem, Type, Size, Used, Available,
            // Capacity and Mounted on.
            var lines = await GetCommandResultLines("df -lPT", progress, cancellationToken);
            if (lines == null)
            {
                return null;
            }

            // Starts at 1 to skip the header row.
            for (var i = 1; i < lines.Length; i++)
            {
                // Runs of spaces collapse, so items[6] holds only the first word of the mount
                // point.
                var items = lines[i].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                var fsType = items[1];
                // This is a substring test, so tmpfs, devtmpfs and any other type containing tmpfs
                // are left out of the result and never charged to a device.
                if (fsType.Contains("tmpfs"))
                {
                    continue;
                }

                // Device-mapper doubles hyphens inside LVM names, e.g.
                // /dev/mapper/data--vg-lv--home. Collapsing them gives
                // /dev/mapper/data-vg-lv-home, the same form in which ParseLvm builds its keys, so
                // the lookups below match.
                var fsName = items[0].Replace("--", "-");
                var fsSizeStr = items[2];
                var fsUsedStr = items[3];
                var fsAvailableStr = items[4];
                var fsMountPoint = items[6];
                // A value that fails to parse stays 0, so the entry is still recorded, with zero
                // size or usage.
                ulong.TryParse(fsSizeStr, out var fsSize);
                ulong.TryParse(fsUsedStr, out var fsUsed);
                ulong.TryParse(fsAvailableStr, out var fsAvail);

                // Doubling turns the 1024-byte blocks that df -P prints on Linux into 512-byte
                // units. Block device, LVM volume and group sizes use the same unit elsewhere, so
                // Used can be added straight onto them; e.g. Used 1000 becomes 2000.
                var fs = new LinuxMountedFileSystem
                {
                    Name = fsName,
                    Type = fsType,
                    Size = fsSize * 2,
                    Used = fsUsed * 2,
                    Available = fsAvail * 2,
                    Mount = fsMountPoint
                };
                // The entry is listed before any lookup, so a file system whose device cannot be
                // found is still returned.
                mounted.Add(fs);

                // dmLvm holds each logical volume under both dm-N and /dev/dm-N. A file system
                // mounted through its dm node is therefore charged to the volume, and the device
                // lookup below is skipped.
                if (dmLvm.ContainsKey(fsName))
                {
                    dmLvm[fsName].Used += fs.Used;
                    continue;
                }
                if (fsName.StartsWith(devMapperPrefix))
                {
                    // Mapper names ending p1 to p4 are shown without that suffix, e.g.
                    // /dev/mapper/mpathap1 becomes /dev/mapper/mpatha. Only fs.Name changes;
                    // fsName keeps the full name for the lookups that follow.
                    if (fsName.EndsWith("p1") || fsName.EndsWith("p2") || fsName.EndsWith("p3") || fsName.EndsWith("p4"))
                    {
                        var softName = fsName.Substring(0, fsName.Length - 2);
                        fs.Name = softName;
                    }
                }

                LinuxDeviceReference fsDeviceReference = null;

                if (deviceReferences.ContainsKey(fsName))
                {
                    fsDeviceReference = deviceReferences[fsName];
                }
                if (fsDeviceReference == null)
                {
                    // With no direct match, the dm soft link table is tried first and multipath
                    // second; lookupOk records whether either one found a reference.
                    var lookupOk = false;
                    if (devMapperSoftLinks != null)
                    {
                        if (devMapperSoftLinks.ContainsKey(fsName))
                        {
                            // When the link target is a known reference, its block device is
                            // marked to be shown by its mapper name. The /dev/mapper/ prefix is
                            // stripped from that name when present.
                            var softLink = devMapperSoftLinks[fsName];
                            if (deviceReferences.ContainsKey(softLink))
                            {
                                fsDeviceReference = deviceReferences[devMapperSoftLinks[fsName]];
                                if (fsDeviceReference.SysBlockDevice != null)
                                {
                                    if (softLink.StartsWith(devMapperPrefix))
                                    {
                                        fsDeviceReference.SysBlockDevice.DmName = softLink.Substring(devMapperPrefix.Length, softLink.Length - devMapperPrefix.Length);
                                    }
                                    else
                                    {
                                        fsDeviceReference.SysBlockDevice.DmName = softLink;
                                    }
                                    fsDeviceReference.SysBlockDevice.UseDmName = true;
                                }
                                lookupOk = true;
                            }
                            // For a target such as /dev/mapper/dm-3, the reference is looked up as
                            // /dev/dm-3, and the mapper name is recorded on its block device in
                            // the same way.
                            if (!lookupOk && softLink.StartsWith(devMapperDm))
                            {
                                var dmNum = softLink.Substring(devMapperDm.Length, softLink.Length - devMapperDm.Length);
                                var find = "/dev/dm-" + dmNum;
                                if (deviceReferences.ContainsKey(find))
                                {
                                    fsDeviceReference = deviceReferences[find];
                                    lookupOk = true;
                                    if (fsDeviceReference.SysBlockDevice != null)
                                    {
                                        if (softLink.StartsWith(devMapperPrefix))
                                        {
                                            fsDeviceReference.SysBlockDevice.DmName = softLink.Substring(devMapperPrefix.Length, softLink.Length - devMapperPrefix.Length);
                                        }
                                        else
                                        {
                                            fsDeviceReference.SysBlockDevice.DmName = softLink;
                                        }
                                        fsDeviceReference.SysBlockDevice.UseDmName = true;
                                    }
                                }
                            }
                        }
                    }
                    if (!lookupOk)
                    {
                        // multiPaths maps /dev/mapper/<alias> to /dev/mapper/dm-N. The target is
                        // tried as it is, then as dm-N without the prefix.
                        if (multiPaths != null)
                        {
                            if (multiPaths.ContainsKey(fsName))
                            {
                                var altName = multiPaths[fsName];
                                if (deviceReferences.ContainsKey(altName))
                                {
                                    fsDeviceReference = deviceReferences[altName];
                                    lookupOk = true;
                                }
                                else if (altName.StartsWith(devMapperPrefix))
                                {
                                    var shortName = altName.Substring(devMapperPrefix.Length, altName.Length - devMapperPrefix.Length);
                                    if (deviceReferences.ContainsKey(shortName))
                                    {
                                        fsDeviceReference = deviceReferences[shortName];
                                        lookupOk = true;
                                    }
                                }
                            }
                        }
                    }
                    // Neither table resolved the device, so this file system adds to no Used
                    // counter.
                    if (!lookupOk)
                    {
                        continue;
                    }
                }
                if (fsDeviceReference != null)
                {
                    // A partition's usage goes to the disk whose Device equals its ParentDevice.
                    // Accounted marks the partition as holding a file system even when no parent
                    // disk matches.
                    if (fsDeviceReference.Partition != null)
                    {
                        var parent = sysBlockDevices.FirstOrDefault(sysBlockDevice => sysBlockDevice.Device == fsDeviceReference.Partition.ParentDevice);
                        if (parent != null)
                        {
                            parent.Used += fs.Used;
                            parent.PartitionOrLvmHasFileSystem = true;
                        }

                        fsDeviceReference.Partition.Accounted = true;
                    }
                    
                    else if (fsDeviceReference.SysBlockDevice != null)
                    {
                        // For a block device, the usage is added to the device and to one lower
                        // device as well: the single slave when there is one, otherwise the
                        // underlying device. Both levels then show the space as used.
                        if (fsDeviceReference.DmMapper)
                        {
                            fsDeviceReference.SysBlockDevice.UseDmName = true;
                        }
                        fsDeviceReference.SysBlockDevice.PartitionOrLvmHasFileSystem = true;
                        fsDeviceReference.SysBlockDevice.Used += fs.Used;
                        if (fsDeviceReference.SysBlockDevice.SingleSlave != null)
                        {
                            fsDeviceReference.SysBlockDevice.SingleSlave.PartitionOrLvmHasFileSystem = true;
                            fsDeviceReference.SysBlockDevice.SingleSlave.Used += fs.Used;
                        }
                        else if (fsDeviceReference.SysBlockDevice.UnderlyingBlockDevice != null)
                        {
                            fsDeviceReference.SysBlockDevice.UnderlyingBlockDevice.PartitionOrLvmHasFileSystem = true;
                            fsDeviceReference.SysBlockDevice.UnderlyingBlockDevice.Used += fs.Used;
                        }
                    }
                    else if (fsDeviceReference.LvmVolume != null)
                    {
                        // A reference created by ParseLvm from a /dev/mapper/vg-lv name.
                        fsDeviceReference.LvmVolume.Used += fs.Used;
                    }
                }
            }

            // Returns null instead of an empty list when nothing was kept.
            return mounted.Any() ? mounted : null;
        }

        /// <summary>
        /// Builds one block device from sysfs: its size, device-mapper name and uuid, slaves,
        /// partitions and, if still missing, a SCSI serial number. Returns null for skipped names
        /// and for devices whose size file is blank, so callers must drop nulls.
        /// </summary>
        private async Task<SysBlockDevice> CreateSysBlockDevice(string sysfs, string entry, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // These are prefix tests, so entry names starting with ram, zram, loop, sr, fd or td
            // are skipped.
            if(entry.StartsWith("ram") || entry.StartsWith("zram") || entry.StartsWith("loop") || entry.StartsWith("sr") || entry.StartsWith("fd") || entry.StartsWith("td"))
            {
                return null;
            }
            var sysBlockDevice = new SysBlockDevice(sysfs, entry);
            var blockSizeStr = await GetFileContent(sysBlockDevice.Block + "/size", progress, cancellationToken);
            if (string.IsNullOrWhiteSpace(blockSizeStr))
            {
                return null;
            }

            // An unparsable size leaves 0. With BlockSizeBytes at 512, a size of 20971520 stands
            // for 10 GiB.
            ulong.TryParse(blockSizeStr, out var size);
            sysBlockDevice.Size = size;
            sysBlockDevice.BlockSizeBytes = 512; //The kernel always reports/sys/block/*/size in 512 byte increments for storage devices.
            // These files sit under the device's dm directory; whatever GetFileContent returns is
            // stored unchanged.
            var dmName = await GetFileContent(sysBlockDevice.Block + "/dm/name", progress, cancellationToken);
            sysBlockDevice.DmName = dmName;
            var dmUuid = await GetFileContent(sysBlockDevice.Block + "/dm/uuid", progress, cancellationToken);
            sysBlockDevice.DmUuid = dmUuid;

            sysBlockDevice.Slaves = await GetSlaves(sysBlockDevice.Block + "/slaves", progress, cancellationToken);
            sysBlockDevice.Partitions = await GetPartitions(sysBlockDevice.Block ?? string.Empty, entry, sysBlockDevice, progress, cancellationToken);

            // The ??= runs the scsi_id lookup only when SerialNumber is still null. Each call
            // checks again whether the tool is installed.
            sysBlockDevice.SerialNumber ??= await FindScsiId(sysBlockDevice.DevPath, progress, cancellationToken);

            return sysBlockDevice;
        }


        /// <summary>
        /// Passes GetPowerPathDetails through unchanged; null means powermt is absent, gave no
        /// output or listed no devices.
        /// </summary>
        private async Task<List<PowerPathConfig>> GetPowerPathConfig(
            IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken)
        {
            var powerPathDetails = await GetPowerPathDetails(progress, cancellationToken);
            if (powerPathDetails == null)
            {
                return null;
            }
          
            return powerPathDetails;
        }


        /// <summary>
        /// Maps each multipath alias to the dm device it is built on, as /dev/mapper/&lt;alias&gt;
        /// to /dev/mapper/dm-N, for use by GetLinuxMountedFileSystem. It also takes a block
        /// device's SerialNumber from the second field when none is set yet. Lines whose dm name
        /// matches no block device are only logged.
        /// </summary>
        private async Task<IDictionary<string, string>> ParseMultiPath(
            List<SysBlockDevice> sysBlockDevices,
            IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken)
        {
            var multipath = new Dictionary<string, string>();

            // grep keeps only lines containing dm-, whose first three fields the code reads as
            // alias, identifier and dm-N.
            var lines = await GetCommandResultLines("/sbin/multipath -ll | grep 'dm-'", progress, cancellationToken);
            if (lines == null)
            {
                return null;
            }
            var cont = false;
            foreach (var line in lines)
            {
                // Error text in place of output makes the whole result null.
                if (line.StartsWith("No such file or directory"))
                {
                    return null;
                }
                var items = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                // Lines with fewer than three fields are ignored.
                if (items.Length >= 3)
                {
                    cont = false;
                    foreach (var sysBlockDevice in sysBlockDevices)
                    {
                        if (sysBlockDevice.Device == items[2])
                        {
                            var devMapper = "/dev/mapper/" + items[2];
                            var alias = "/dev/mapper/" + items[0];
                            // Add throws ArgumentException if the same alias appears twice.
                            multipath.Add(alias, devMapper);
                            // An existing serial number is kept.
                            sysBlockDevice.SerialNumber = sysBlockDevice.SerialNumber ?? items[1];
                            cont = true;
                            break;
                        }
                    }
                    if (!cont){
                        Trace.Error($"Failed to map multipath device {items[0]} to any block devices.");
                        Trace.Error(line);
                        }
                }
            }

            return multipath;
        }

        /// <summary>
        /// Parses powermt display dev=all into one PowerPathConfig per pseudo device, with its
        /// array ids, state fields, owners and I/O paths. Blank lines separate devices, so the
        /// output is read with empty lines kept and the command is not optional. Returns null when
        /// powermt is not installed, gives no output, or no device has a pseudo name.
        /// </summary>
        private async Task<List<PowerPathConfig>> GetPowerPathDetails(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            if (!await IsCommandInstalled("powermt", cancellationToken))
            {
                return null;
            }

            var lines = await GetCommandResultLines("powermt display dev=all", progress, cancellationToken, false, false);
            if (lines == null)
            {
                return null;
            }

            var config = new List<PowerPathConfig>();
            // item and paths carry state across lines: item is the device being filled, and paths
            // turns on after a table separator and stays on until the next blank line.
            var item = new PowerPathConfig();
            var paths = false;

            foreach (var line in lines)
            {
                // A blank line closes the current device, which is kept only if it got a pseudo
                // name. The last device is committed after the loop.
                if (string.IsNullOrEmpty(line))
                {
                    if (!string.IsNullOrWhiteSpace(item.PseudoName))
                    {
                        config.Add(item);
                    }
                    paths = false;
                    item = new PowerPathConfig();
                    continue;
                }
                if (line.StartsWith("Pseudo name="))
                {
                    // The value is taken from right after the '='.
                    item.PseudoName = line.Substring("Pseudo name=".Length);
                    continue;
                }

                if (line.StartsWith("Unity ID="))
                {
                    item.UnityId = line.Substring("Unity ID=".Length);
                    continue;
                }

                if (line.StartsWith("Symmetrix ID="))
                {
                    item.SymmetrixId = line.Substring("Symmetrix ID=".Length);
                    continue;
                }

                if (line.StartsWith("Logical device ID="))
                {
                    item.LogicalDeviceId = line.Substring("Logical device ID=".Length);
                    continue;
                }

                if (line.StartsWith("Device WWN="))
                {
                    item.DeviceWwn = line.Substring("Device WWN=".Length);
                    continue;
                }

                // The state line holds several key=value pairs separated by ';'; unknown keys are
                // ignored.
                if (line.StartsWith("state="))
                {
                    var fragments = line.Split(';');
                    foreach (var f in fragments)
                    {
                        var frag = f.Trim();
                        if (frag.StartsWith("state="))
                        {
                            item.State = frag.Substring("state=".Length);
                        }
                        else if (frag.StartsWith("policy="))
                        {
                            item.Policy = frag.Substring("policy=".Length);
                        }
                        else if (frag.StartsWith("queued-IOs="))
                        {
                            item.QueueIos = frag.Substring("queued-IOs=".Length);
                        }
                        else if (frag.StartsWith("protocol="))
                        {
                            item.Protocol = frag.Substring("protocol=".Length);
                        }
                    }
                    continue;
                }

                if (line.StartsWith("Owner: default="))
                {
                    // Expects 'Owner: default=X, current=Y', then a tab and 'Array failover mode:
                    // Z'. If either marker is missing, IndexOf gives -1 and Substring throws
                    // ArgumentOutOfRangeException.
                    item.OwnerDefault = line.Substring("Owner: default=".Length, line.IndexOf(", current=", StringComparison.Ordinal) - "Owner: default=".Length);
                    item.OwnerCurrent = line.Substring(line.IndexOf(", current=", StringComparison.Ordinal) + ", current=".Length, line.IndexOf("\tArray failover mode: ", StringComparison.Ordinal) - line.IndexOf(", current=", StringComparison.Ordinal) - ", current=".Length);
                    item.ArrayFailoverMode = line.Substring(line.IndexOf("\tArray failover mode: ", StringComparison.Ordinal) + "\tArray failover mode: ".Length);
                    continue;
                }

                // Separator lines of the path table; every later line of the same device is read
                // as a path row.
                if (line.StartsWith("==") || line.StartsWith("--") || line.StartsWith("##"))
                {
                    paths = true;
                    continue;
                }

                if (paths)
                {
                    // Commas and semicolons split fields too. Rows with fewer than nine fields are
                    // skipped, and fields past the ninth are ignored.
                    var parts = line.Split(new[] { ' ', '\t', '\r', '\n', ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length >= 9)
                    {
                        var path = new PowerPathPath
                        {
                            HostNo = parts[0],
                            HostHwPath = parts[1],
                            HostIoPaths = parts[2],
                            StorInterfaceAttr = parts[3],
                            StorInterface = parts[4],
                            IoPathMode = parts[5],
                            IoPathState = parts[6],
                            StatsQios = parts[7],
                            StatsErrors = parts[8]
                        };
                        if (item.Paths == null)
                        {
                            item.Paths = new List<PowerPathPath>();
                        }
                        item.Paths.Add(path);
                    }
                }
            }

            if (!string.IsNullOrWhiteSpace(item.PseudoName))
            {
                config.Add(item);
            }

            return config.Any() ? config : null;
        }

        /// <summary>
        /// Runs vgdisplay -v with byte units and builds the volume groups with their logical and
        /// physical volumes, converting sizes to 512-byte units. It then derives two lookups:
        /// /dev/mapper/&lt;vg&gt;-&lt;lv&gt; to a device reference for the volume, and dm-N and
        /// /dev/dm-N to the volume. Returns empty collections, never null, when vgdisplay is
        /// missing or gives no output.
        /// </summary>
        private async Task<(Dictionary<string, LinuxDeviceReference> deviceReference, Dictionary<string, LvmVolume> dmLvms, List<LvmVolumeGroup> groups)> ParseLvm(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            var deviceReference = new Dictionary<string, LinuxDeviceReference>();
            var dmLvms = new Dictionary<string, LvmVolume>();
            var groups = new List<LvmVolumeGroup>();

            if (!await IsCommandInstalled("vgdisplay", cancellationToken))
            {
                return (deviceReference, dmLvms, groups);
            }


            // vgdisplay -v --units B
            var cmd = CommandFactory.CreateElevatedCommand("vgdisplay -v --units B", SshCommandOptions.Optional, 30u);
            // A null result leaves all three collections empty.
            var resultLvmRaw = await Connector.ExecuteCommand(cmd, progress, cancellationToken, true);
            if (resultLvmRaw == null)
            {
                return (deviceReference, dmLvms, groups);
            }

            // Each '--- Title ---' header starts a section. Splitting on a newline plus '  ---'
            // leaves every section but the first starting with its title, and the first starting
            // with the whole header; TrimStart and the next split handle both forms alike.
            var resultLvm = resultLvmRaw.Split(new[] { "\n  ---" }, StringSplitOptions.RemoveEmptyEntries);

            // Starts as a placeholder that is not in groups. Logical or physical volume sections
            // seen before any volume group header attach to it and are not returned.
            var currentVg = new LvmVolumeGroup();
            foreach (var section in resultLvm)
            {
                // items[0] is the section title, e.g. 'Volume group '; a chunk with no second part
                // is skipped.
                var items = section.TrimStart().Split(new[] { "---" }, StringSplitOptions.RemoveEmptyEntries);
                if (items.Length < 2)
                {
                    continue;
                }

                var sectionType = items.First().Trim().ToLower();
                switch (sectionType)
                {
                    case "volume group":
                        {
                            var lines = section.Split(new[] { Environment.NewLine, "\n" }, StringSplitOptions.RemoveEmptyEntries).Select(line => line.Trim()).ToArray();
                            var vgName = GetValue(lines, "VG Name");
                            var vgUuid = GetValue(lines, "VG UUID");
                            // PE Size is read as a byte count from its first word. For example,
                            // 4194304 B is 4 MiB and gives PeSize 8192, the number of 512-byte
                            // units per extent. A failed parse gives 0.
                            double.TryParse(GetValue(lines, "PE Size").Split(' ').First(), out var peSizeBytes);
                            var peSizeMb = peSizeBytes / 1024 / 1024;

                            var vg = new LvmVolumeGroup { Name = vgName, Uuid = vgUuid, PeSize = (ulong)(2048 * peSizeMb) };
                            currentVg = vg;
                            groups.Add(vg);
                            break;
                        }
                    case "logical volume":
                        {
                            var lines = section.Split(new[] { Environment.NewLine, "\n" }, StringSplitOptions.RemoveEmptyEntries).Select(line => line.Trim()).ToArray();
                            var lvPath = GetValue(lines, "LV Path");
                            var lvName = GetValue(lines, "LV Name");
                            var lvUuid = GetValue(lines, "LV UUID");
                            var lvSize = GetValue(lines, "LV Size");
                            var lvDeviceMap = GetValue(lines, "Block device");
                            // Integer division drops any part below 1 MiB. For example,
                            // 10737418240 B is 10240 MiB and gives Size 20971520 in 512-byte
                            // units.
                            ulong.TryParse(lvSize.Split(' ').First(), out var sizeBytes);
                            var sizeMb = sizeBytes / 1024 / 1024;

                            // Block device is shown as major:minor, and the minor number names the
                            // dm node, e.g. 253:2 gives MapsToDm dm-2. Without a colon, MapsToDm
                            // stays null.
                            var majorMinor = lvDeviceMap.Split(':');
                            var lvm = new LvmVolume { Name = lvName, Uuid = lvUuid, Path = lvPath, Size = sizeMb * 1024 * 2, MapsToDm = majorMinor.Length > 1 ? "dm-" + majorMinor[1] : null };
                            // Volumes join the most recent volume group header.
                            currentVg.LogicalVolumes ??= new List<LvmVolume>();
                            currentVg.LogicalVolumes.Add(lvm);
                            break;
                        }
                    case "physical volumes":
                        {
                            var lines = section.Split(new[] { Environment.NewLine, "\n" }, StringSplitOptions.RemoveEmptyEntries).Select(line => line.Trim()).ToArray();
                            // One physical volumes section lists several PVs. Lines are grouped
                            // starting at each PV Name line, and lines before the first one are
                            // dropped.
                            var sectionTemp = new List<List<string>>();
                            List<string> pvSection = null; 
                            foreach (var line in lines)
                            {
                                if (line.StartsWith("PV Name"))
                                {
                                    if (pvSection != null)
                                    {
                                        sectionTemp.Add(pvSection);
                                    }
                                    pvSection = new List<string>();
                                }
                                pvSection?.Add(line);
                            }
                            if (pvSection != null)
                            {
                                sectionTemp.Add(pvSection);
                            }

                            foreach (var l in sectionTemp)
                            {
                                var pvName = GetValue(l.ToArray(), "PV Name");
                                var pvUuid = GetValue(l.ToArray(), "PV UUID");
                                // The field looks like '2559 / 0'. The first and last pieces are
                                // the extent counts, each multiplied by the group's PeSize; e.g.
                                // 2559 extents of 8192 units give 20963328.
                                var peSizes = GetValue(l.ToArray(), "Total PE / Free PE").Split('/');
                                ulong.TryParse(peSizes[0].Trim(), out var totalPe);
                                ulong.TryParse(peSizes[peSizes.Length - 1].Trim(), out var freePe);
                                var total = currentVg.PeSize * totalPe;
                                var free = currentVg.PeSize * freePe;
                                var pv = new LvmPhysicalVolume { Name = pvName, Uuid = pvUuid, Free = free, Total = total };
                                currentVg.PhysicalVolumes ??= new List<LvmPhysicalVolume>();
                                currentVg.PhysicalVolumes.Add(pv);
                            }
                            break;
                        }
                }
            }

            foreach (var group in groups)
            {
                foreach (var lv in group.LogicalVolumes ?? new List<LvmVolume>())
                {
                    // Hyphens are collapsed the same way GetLinuxMountedFileSystem collapses df
                    // names. For example, VG data-vg and LV lv-home give the key
                    // /dev/mapper/data-vg-lv-home, matching df's /dev/mapper/data--vg-lv--home
                    // after collapsing. A later volume with the same key replaces the earlier one.
                    var volGroup = group.Name.Replace("--", "-");
                    var lvName = lv.Name.Replace("--", "-");
                    var dmMapPath = "/dev/mapper/" + volGroup + "-" + lvName;
                    deviceReference[dmMapPath] = new LinuxDeviceReference { LvmVolume = lv };

                    if (!string.IsNullOrWhiteSpace(lv.MapsToDm))
                    {
                        // Stored under both forms, so names such as dm-1 and /dev/dm-1 both match.
                        dmLvms[lv.MapsToDm] = lv;
                        dmLvms["/dev/" + lv.MapsToDm] = lv;
                    }
                }
            }

            return (deviceReference, dmLvms, groups);
        }

        /// <summary>
        /// Lists the swap areas named in /proc/swaps and marks a logical volume used for swap as
        /// fully used by setting Used to Size, replacing any usage added earlier. Only names found
        /// in dmLvms, in the dm-N and /dev/dm-N forms, are matched. Returns null when the read
        /// fails or no swap areas are listed.
        /// </summary>
        private async Task<List<string>> ParseSwaps(Dictionary<string, LvmVolume> dmLvms, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            var swapsParsed = await GetCommandResultLines("cat /proc/swaps | awk '{ print $1 }'", progress, cancellationToken);
            if (swapsParsed == null)
            {
                return null;
            }
            // Drops blank entries and the Filename column header.
            var swaps = swapsParsed.Where(line => !string.IsNullOrWhiteSpace(line) && line != "Filename").ToList();
            if (dmLvms != null)
            {
                foreach (var swap in swaps)
                {
                    if (dmLvms.TryGetValue(swap, out var lv))
                    {
                        lv.Used = lv.Size;
                    }
                }
            }

            return swaps.Any() ? swaps : null;
        }

        /// <summary>
        /// Runs a command through the connector and splits its output into lines on both the
        /// platform newline and a bare \n, since Linux output ends lines with \n. Empty lines are
        /// removed by default; passing false keeps them for output where blank lines separate
        /// records. Optional commands are created with SshCommandOptions.Optional. A null result is
        /// passed on as null.
        /// </summary>
        private async Task<string[]> GetCommandResultLines(string command, IProgress<IProgressDetails> progress, CancellationToken cancellationToken, bool optional = true,
            bool removeEmptyLines = true)
        {
            var sshCommand = CommandFactory.CreateCommand(command, optional ? SshCommandOptions.Optional : SshCommandOptions.None, 30u);
            var commandResult = await Connector.ExecuteCommand(sshCommand, progress, cancellationToken, true);
            return commandResult?.Split(new[] { Environment.NewLine, "\n" }, removeEmptyLines ? StringSplitOptions.RemoveEmptyEntries : StringSplitOptions.None);
        }

        /// <summary>
        /// Asks scsi_id for VPD page 0x80, the unit serial number page, preferring
        /// /lib/udev/scsi_id over one found on the path. Returns null when neither tool is
        /// installed or there is no output. Otherwise it returns the first line with runs of spaces
        /// collapsed, e.g. 'ABC   123' gives 'ABC 123'.
        /// </summary>
        private async Task<string> FindScsiId(string blockDevicePath, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            string result = null;
            string scsiCommand = null;
            if (await IsCommandInstalled("/lib/udev/scsi_id", cancellationToken))
            {
                scsiCommand = "/lib/udev/scsi_id";
            }
            else if (await IsCommandInstalled("scsi_id", cancellationToken))
            {
                scsiCommand = "scsi_id";
            }

            if (scsiCommand == null)
            {
                return result;
            }
            // The path is single-quoted so that it reaches scsi_id as one argument.
            var lines = await GetCommandResultLines(scsiCommand + " --whitelisted --page=0x80 --device=" + QuoteShellArgument(blockDevicePath), progress, cancellationToken);
            if (lines?.Length > 0)
            {
                result = string.Join(" ", lines[0].Split(' ').Where(fragment => fragment.Length > 0));
            }

            return result;
        }

        /// <summary>
        /// Wraps the value in single quotes for a POSIX shell and turns each embedded quote into
        /// '\'', which closes the quote, adds an escaped quote and reopens it; e.g. a'b becomes
        /// 'a'\''b'. A null value is treated as an empty string.
        /// </summary>
        private static string QuoteShellArgument(string value)
        {
            return "'" + (value ?? string.Empty).Replace("'", "'\\''") + "'";
        }
    }
}
