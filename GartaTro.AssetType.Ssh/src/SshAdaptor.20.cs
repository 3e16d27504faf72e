/*
 * Builds a picture of a remote Linux host's block storage from sysfs reads and shell command
 * output, and stores it on the shared SshInformation. FindDevices drives the run. It reads the
 * sysfs mount, virtualization, device-mapper links, LVM and swaps. It turns each /block entry into
 * a SysBlockDevice, then adds Xen SR usage, PowerPath paths, multipath mappings and df mounts. The
 * helpers are line-by-line text parsers that return null when their command yields nothing, and
 * FindDevices packs their results into one SshStorageInformation. Sizes and usage are kept in
 * 512-byte sectors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.AssetType;
using GartaTro.AssetType.Ssh.Configuration;
using GartaTro.AssetType.Ssh.DataModel;
using GartaTro.AssetType.Ssh.DataModel.Disk;
using GartaTro.AssetType.Ssh.DataModel.DataModels.Disk;
using GartaTro.Collector.Common;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Telemetry;
using GartaTro.Collector.Telemetry.AssetType;
using Newtonsoft.Json;

namespace GartaTro.AssetType.Ssh
{
    // Registers the adaptor under id "SSH" with its configuration class, two gather types (config
    // and command) and three query types (command, inventory, performance), each naming its
    // options and result classes as assembly-qualified type names.
    [AdaptorConfig(id: "SSH",
        name: "GartaTro.AssetType.Ssh",
        description: "GartaTro Collector asset type collector implementation for Ssh",
        configData: @"{'ConfigClass':'GartaTro.AssetType.Ssh.Configuration.SshConfig, GartaTro.AssetType.Ssh, Version=1.0.0.0', 
                       'GatherTypes':[{'GatherType':'config', 'OptionsClass': null},
                                      {'GatherType':'command', 'OptionsClass': 'GartaTro.AssetType.Ssh.Models.SshCommandWrapper, GartaTro.AssetType.Ssh, Version=1.0.0.0'}],
                       'QueryTypes':[{'QueryType':'command', 
                                      'OptionsClass': 'GartaTro.AssetType.Ssh.Models.SshCommandWrapper, GartaTro.AssetType.Ssh, Version=1.0.0.0',
                                      'ResultClass': 'System.String'},
                                      {'QueryType':'inventory', 
                                       'OptionsClass': null,
                                      'ResultClass': 'GartaTro.AssetType.Ssh.DataModel.SshInformation, GartaTro.AssetType.Ssh.DataModel, Version=1.0.0.0'},
                                      {'QueryType':'performance', 
                                       'OptionsClass': 'GartaTro.AssetType.Ssh.DataModel.GPU.SshPerformanceOptions, GartaTro.AssetType.Ssh.DataModel, Version=1.0.0.0',
                                      'ResultClass': 'GartaTro.AssetType.Ssh.DataModel.GPU.GPUPerformanceHistory, GartaTro.AssetType.Ssh.DataModel, Version=1.0.0.0'}]}"
    )]
    public partial class SshAdaptor : AssetAdaptorBase
    {
        // Shared result object for the host: FindDevices reads HostName from it and writes
        // IsVirtual and StorageInformation into it.
        private readonly SshInformation _info;
        private readonly SshConfig _config;

        // Runs the discovery steps in a fixed order, because later steps use earlier results: the
        // sysfs mount point locates /block, the LVM map decides which entries count as physical
        // devices, and the device list feeds the Xen and multipath steps. Any early return leaves
        // _info.StorageInformation untouched.
        private async Task FindDevices(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            List<SysBlockDevice> sysBlockDevices = new List<SysBlockDevice>();
            // The returned MountOn is the root used below for "<MountOn>/block" and passed to
            // every CreateSysBlockDevice call.
            SysFsInfo sysfs = await FindSysfs(progress, cancellationToken);
            await FindScsiId(progress, cancellationToken);
            // Set before any early return, so the virtual flag is kept even when storage discovery
            // stops later.
            _info.IsVirtual = await CheckIfVirtual(progress, cancellationToken);
            IDictionary<string, string> devMapperSoftLinks = await ParseDevMapper(progress, cancellationToken);

            // deviceReference can come back null and is then created on first use in the loop
            // below; dmLvms is keyed by device name and later also by "/dev/" path.
            var (deviceReference, dmLvms, groups) = await ParseLvm(progress, cancellationToken);

            // Get swaps so we can mark the swap volumes as fully used.
            List<String> swaps = await ParseSwaps(progress, cancellationToken);
            // A null swap result ends the whole discovery, but an empty list goes on normally.
            if (swaps == null)
            {
                return;
            }

            if (dmLvms != null)
            {
                foreach (var swap in swaps)
                {
                    if (dmLvms.TryGetValue(swap, out var lvm))
                    {
                        // A swap volume counts as fully used, so its Used equals its Size. For
                        // example, an LVM of 8388608 sectors gets Used 8388608.
                        lvm.Used = lvm.Size;
                    }
                }
            }
           
            // Find Block devices
            var linuxKernelSysfsBlockDevices = sysfs.MountOn + "/block";
            // A null listing stops discovery, because there is no device list to build on.
            var block = await ListFolder(linuxKernelSysfsBlockDevices, progress, cancellationToken);
            if (block == null)
            {
                return;
            }

            // Blank names and the "." and ".." directory entries are dropped before any sysfs
            // reads.
            foreach (var entry in block.Where(entry => !string.IsNullOrWhiteSpace(entry)
                                                       && entry != "."
                                                       && entry != ".."))
            {
                // Null means the name was filtered out or its size file was empty. The entry is
                // then skipped and never registered.
                SysBlockDevice sysBlockDevice = await CreateSysBlockDevice(sysfs.MountOn, entry, progress, cancellationToken);
                if (sysBlockDevice == null)
                {
                    continue;
                }
                // An entry that is already an LVM key is treated as a logical volume. It gets a
                // "/dev/<name>" alias in dmLvms and is not added to sysBlockDevices. The
                // ContainsKey check keeps a repeated alias from throwing.
                if (dmLvms != null && dmLvms.TryGetValue(entry, out var lvms))
                {
                    // Also register the LVM volume under its /dev path.
                    if (!dmLvms.ContainsKey("/dev/" + entry))
                    {
                        dmLvms.Add("/dev/" + entry, lvms);
                    }
                }
                else
                {
                    // Created lazily because ParseLvm may have returned no reference map.
                    if (deviceReference == null)
                        deviceReference = new Dictionary<string, LinuxDeviceReference>();
                    
                    LinuxDeviceReference LDR = new LinuxDeviceReference()
                    {
                        SysBlockDevice = sysBlockDevice
                    };
                    // The same device is registered under its Device name, its DevPath and, for
                    // device-mapper devices, its /dev/mapper path. A lookup by any of these
                    // spellings then finds it. Dictionary.Add throws if one of these keys already
                    // exists.
                    deviceReference.Add(sysBlockDevice.Device, LDR);

                    LinuxDeviceReference LDR2 = new LinuxDeviceReference()
                    {
                        SysBlockDevice = sysBlockDevice,
                    };
                    deviceReference.Add(sysBlockDevice.DevPath, LDR2);

                    if (!String.IsNullOrWhiteSpace(sysBlockDevice.DmName))
                    {
                        var dmMapperDevicePath = "/dev/mapper/" + sysBlockDevice.DmName;
                        LinuxDeviceReference LDR3 = new LinuxDeviceReference()
                        {
                            SysBlockDevice = sysBlockDevice,
                            DmMapper = true
                        };
                        // Only the mapper alias is flagged DmMapper, so callers can tell which
                        // spelling matched.
                        deviceReference.Add(dmMapperDevicePath, LDR3);
                    }

                    sysBlockDevices.Add(sysBlockDevice);
                }

            }

            // With no non-LVM block devices found, no storage information is stored at all.
            if (sysBlockDevices.Count == 0)
            {
                return;
            }

            // Runs before multipath parsing and works on the same device objects, so SR usage and
            // serial numbers end up on the devices placed in diskInfo.
            await CheckXenSRs(sysBlockDevices, progress, cancellationToken);
           
            List<PowerPathConfig> powerPathConfig = await GetPowerPathConfig(progress, cancellationToken);

            // Get multipath
            IDictionary<string, string> multipath = await ParseMultiPath(sysBlockDevices, progress, cancellationToken);

            SshStorageInformation diskInfo = new SshStorageInformation(_info.HostName)
            {
                SysBlockDevices = sysBlockDevices,
                DevMapperSoftLinks = devMapperSoftLinks,
                Multipath = multipath,
                DeviceReferences = deviceReference,
                DmLvms = dmLvms,
                Groups = groups,
                PowerPathConfig = powerPathConfig
            };

            // Null when df returned nothing or only tmpfs-type rows.
            diskInfo.LinuxMountedFileSystem = await GetLinuxMountedFileSystem(progress, cancellationToken);
            _info.StorageInformation = diskInfo;
        }

        // Walks "xe sr-list params=all" output as a small state machine. A "uuid ( RO)" line opens
        // an SR. The following physical-utilisation line gives its used bytes. Its sm-config line
        // is then split on ':' and each piece is looked up among the /dev/disk/by-id links. The
        // first hit marks the matching block device as a Xen SR and closes the SR.
        private async Task CheckXenSRs(List<SysBlockDevice> sysBlockDevices, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            string uuidro = "uuid ( RO)";
            string utilized = "physical-utilisation ( RO): ";
            string smconfig = "sm-config (MRO): ";

            // Null output, for example where the xe command is not present, leaves all devices
            // unmarked.
            var xeListSR = await GetCommandResultLines("xe sr-list params=all", progress, cancellationToken, true, true);
            if (xeListSR == null)
            {
                return;
            }

            // sr is true while inside an SR whose disk has not been matched yet. physicalUsed
            // holds that SR's utilisation in bytes.
            bool sr = false;
            ulong physicalUsed = 0;

            IDictionary<string, string> diskById = new Dictionary<string, string>();

            foreach (var line in xeListSR)
            {
                if (!sr)
                {
                    // Find begin of SR with Storage Repository.
                    if (line.StartsWith(uuidro))
                    {
                        // The by-id table is built only when the first SR is seen. If it comes
                        // back empty, it is tried again at the next SR.
                        if (diskById.Count == 0)
                        {
                            // Parse once
                            await ParseDiskById(diskById, progress, cancellationToken);
                        }

                        sr = true;
                        physicalUsed = 0;
                    }
                }
                else
                {
                    // Find utilized in bytes
                    var i = line.IndexOf(utilized, StringComparison.Ordinal);
                    if (i != -1)
                    {
                        // Takes the text after the last ':' as the byte count. If parsing fails,
                        // TryParse leaves physicalUsed at 0, so the SR is recorded as unused.
                        if (ulong.TryParse(line.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries).Last().Trim(), out physicalUsed) == false)
                        {
                            // Should not happen, but if parse of xen result output format change
                            this.Trace.Warn("Unexpected format of xe sr-list: " + line);
                        }
                        continue;
                    }

                    i = line.IndexOf(smconfig, StringComparison.Ordinal);
                    if (i != -1)
                    {
                        // Everything after "sm-config (MRO): " is split on ':', and each trimmed
                        // piece is tried as a by-id key.
                        var cfgarr = line.Substring(i + smconfig.Length, line.Length - (i + smconfig.Length)).Split(new[] { ':' });
                        foreach (string scsi in cfgarr)
                        {
                            var scsiTrim = scsi.Trim();
                            if (diskById.TryGetValue(scsiTrim, out var dev))
                            {
                                bool found = false;
                                // Only the first device whose DevPath equals the link target is
                                // marked, because of the break statements below.
                                foreach (var sysBlockDevice in sysBlockDevices.Where(sysBlockDevice => sysBlockDevice.DevPath == dev))
                                {
                                    found = true;

                                    // We found SR path, mark const to SR
                                    sysBlockDevice.PartitionOrLvmHasFileSystem = true;
                                    sysBlockDevice.XenSr = true;
                                    // Converts bytes to 512-byte sectors. For example, 10737418240
                                    // bytes becomes 20971520 sectors.
                                    sysBlockDevice.Used = physicalUsed / 512;
                                    // Mark as used, when found the root device, then its already OK as singling is done after
                                    if (sysBlockDevice.SingleSlave == null)
                                        break;

                                    sysBlockDevice.SingleSlave.PartitionOrLvmHasFileSystem = true;
                                    sysBlockDevice.SingleSlave.Used = sysBlockDevice.Used;
                                    sysBlockDevice.SingleSlave.XenSr = true;
                                    break;
                                }

                                // Closes this SR after the first matching piece. If no piece
                                // matches, sr stays true and a later utilisation line overwrites
                                // physicalUsed.
                                sr = false;
                                break;
                            }
                        }
                    }
                }
            }
        }

        // Fills diskById from "find /dev/disk/by-id -type l -ls". Each key is the link path
        // printed before " -> ", and each value is the link target resolved to a /dev path.
        private async Task ParseDiskById(IDictionary<string, string> diskById, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            string cmd = "find /dev/disk/by-id -type l -ls";
            string prev = "../../";

            var result = await GetCommandResultLines(cmd, progress, cancellationToken, true, true);
            if (result == null)
            {
                return;
            }

            foreach (var row in result)
            {
                // Example: 2483070    0 lrwxrwxrwx   1 root     root           13 Oct 11 07:32 /dev/disk/by-id/scsi-360a98000324669436c2b45666c456c5a -> ../../dm-0
                var arrow = row.IndexOf(" -> ", StringComparison.Ordinal);
                if (arrow >= 0)
                {
                    // Searching only up to arrow - 1 finds the space in front of the link path. If
                    // there is none, y is -1 and the key starts at the row's first character.
                    var x = arrow - 1;
                    if (x >= 0)
                    {
                        var y = row.Substring(0, x).LastIndexOf(' ');
                        // For the example row, this gives the whole "/dev/disk/by-id/scsi-..."
                        // path, not just the final id.
                        string scsiId = row.Substring(y + 1, arrow - (y + 1));
                        if (scsiId.Length == 0)
                        {
                            // Should not happen, but if parse of find /dev/disk/by-id -type l -ls
                            continue;
                        }
                        var dev = row.Substring(arrow + 4, row.Length - (arrow + 4));
                        // "../../dm-0" becomes "/dev/dm-0". A target without the "../../" prefix
                        // is stored unchanged. A repeated link path would make Add throw.
                        diskById.Add(scsiId, dev.StartsWith(prev) ? "/dev/" + dev.Substring(prev.Length, dev.Length - prev.Length) : dev); // Remove prev from dev to full device name /dev/dm-0
                    }
                }
            }
        }

        // Reads "df -lPT", whose rows have seven columns: filesystem, type, size, used, available,
        // capacity and mount point. Sizes are converted from 1024-byte blocks to 512-byte sectors.
        private async Task<List<LinuxMountedFileSystem>> GetLinuxMountedFileSystem(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            List<LinuxMountedFileSystem> mounted = new List<LinuxMountedFileSystem>();
            var commandResult = await GetCommandResultLines("df -lPT", progress, cancellationToken, true, true);
            if (commandResult == null)
            {
                return null;
            }
            // Ignore header line
            for (int index = 1; index < commandResult.Length; index++)
            {
                // Split in 7 columns
                var columns = commandResult[index].Split(new char[] {' '}, StringSplitOptions.RemoveEmptyEntries);
                // Any type containing "tmpfs" (tmpfs, devtmpfs and similar) is skipped as
                // memory-backed.
                string filesystemType = columns[1];
                if (filesystemType.Contains("tmpfs"))
                {
                    continue;
                }
                string filesystem = columns[0];
                string size = columns[2];
                string used = columns[3];
                string available = columns[4];
                string mount = columns[6];
                // An unparsable number stays 0 instead of dropping the row.
                UInt64.TryParse(size, out ulong sizeResult);
                UInt64.TryParse(used, out ulong usedResult);
                UInt64.TryParse(available, out ulong availableResult);
                // Doubling turns 1K blocks into sectors. For example, a size of 1048576 becomes
                // 2097152.
                LinuxMountedFileSystem lmfs = new LinuxMountedFileSystem()
                {
                    Name = filesystem,
                    Type = filesystemType,
                    Size = sizeResult * 2,
                    Used = usedResult * 2,
                    Available = availableResult * 2,
                    Mount = mount,
                };
                mounted.Add(lmfs);
            }
            // An empty list is returned as null, which matches what the other parsers do for
            // "nothing found".
            return mounted.Any() ? mounted : null;
        }

        // Builds one SysBlockDevice from its sysfs folder. It returns null for excluded names or a
        // missing size.
        private async Task<SysBlockDevice> CreateSysBlockDevice(string sysfs, string entry, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // Ignore ram0
            if (entry.Contains("ram") || entry.Contains("loop") ||
                entry.Contains("sr") || // Xenserver virtual optical drive (raw_block)
                entry.Contains("fd") || entry.Contains("td")) // Xen virtual device td0
            {
                // The test is a plain substring match, so any name containing "ram", "loop", "sr",
                // "fd" or "td" anywhere is skipped.
                return null;
            }

            SysBlockDevice sysBlockDevice = new SysBlockDevice(sysfs, entry);

            await DoesFileExist(sysBlockDevice.StatPath, progress, cancellationToken);

            //Get size
            var sizeCommandResult = await GetFileContent(sysBlockDevice.Block + "/size", progress, cancellationToken);
            // A device without a readable size file is dropped entirely.
            if (String.IsNullOrWhiteSpace(sizeCommandResult))
            {
                return null;
            }
            
            // Sysfs reports size in 512-byte sectors. Unparsable text gives 0, but the device is
            // still kept.
            UInt64.TryParse(sizeCommandResult, out ulong size);
            sysBlockDevice.Size = size;

            //DM_NAME
            var dmName = await GetFileContent(sysBlockDevice.Block + "/dm/name", progress, cancellationToken);
            // DmName and DmUuid are stored as read. FindDevices adds a /dev/mapper alias only when
            // DmName is not blank.
            sysBlockDevice.DmName = dmName;
            var dmUuid = await GetFileContent(sysBlockDevice.Block + "/dm/uuid", progress, cancellationToken);
            sysBlockDevice.DmUuid = dmUuid;

            sysBlockDevice.Slaves = await GetSlaves(sysBlockDevice.Block + "/slaves", progress, cancellationToken);

            // Partitions get the parent device object, so partition parsing can link back to it.
            sysBlockDevice.Partitions = await GetPartitions(sysBlockDevice.Block ?? "", entry, sysBlockDevice, progress, cancellationToken);

            return sysBlockDevice;
        }

        // Passes the PowerPath result straight through, with null meaning not installed or no
        // devices.
        private async Task<List<PowerPathConfig>> GetPowerPathConfig(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            var powerPathResult = await GetPowerPathDetails(progress, cancellationToken);
            return powerPathResult ?? null;
        }

        // Maps multipath aliases to dm devices from "multipath -ll" lines that contain "dm-". For
        // a line such as "mpatha (wwid) dm-3 ...", this records "/dev/mapper/mpatha" ->
        // "/dev/dm-3" and sets the serial of the dm-3 device to "(wwid)", exactly as printed.
        private async Task<IDictionary<string, string>> ParseMultiPath(List<SysBlockDevice> sysBlockDevices, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            var multipath = new Dictionary<string, string>();
            string[] multipathResult = await GetCommandResultLines("/sbin/multipath -ll | grep 'dm-'", progress, cancellationToken, true, true);
            if (multipathResult == null)
            {
                return null;
            }
            bool foundSysBlockDevice = false;
            foreach (var entry in multipathResult)
            {
                // This message means the multipath service is not running. The whole result
                // becomes null, even if earlier lines already matched.
                if (entry.StartsWith("No such file or directory"))
                {
                    // multipath binary exist but multipathd don't
                    return null;
                }
                var cmdline = entry.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                foundSysBlockDevice = false;
                // Lines with fewer than three tokens are skipped without logging.
                if (cmdline.Length >= 3)
                {
                    foreach (var block in sysBlockDevices)
                    {
                        // Matches on the bare name such as "dm-3", not on the /dev path.
                        if (block.Device == cmdline[2])
                        {
                            string block_path = "/dev/" + cmdline[2]; //dm-0
                            string mapping = "/dev/mapper/" + cmdline[0]; //first column
                            multipath.Add(mapping, block_path);
                            block.SerialNumber = cmdline[1]; // Set serial number for block device
                            foundSysBlockDevice = true;
                            break;
                        }
                    }
                    // A dm name with no known block device, for example one filtered out as LVM,
                    // is logged with its full line and left out.
                    if (!foundSysBlockDevice)
                    {
                        Trace.Error("Failed to map multipath device " + cmdline[0] + " to any block devices.");
                        Trace.Error(entry);
                    }
                }
            }
            return multipath;
        }

        // Parses "powermt display dev=all" into one PowerPathConfig per block of lines, with
        // blocks separated by blank lines. Key=value lines fill the device fields, and rows after
        // a separator line fill its path list.
        private async Task<List<PowerPathConfig>> GetPowerPathDetails(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // Checks for the binary first, so hosts without PowerPath get null and no
            // failed-command output.
            if (!await IsCommandInstalled("powermt", cancellationToken))
            {
                // Don't spam error output, this is not installed on all systems
                return null;
            }

            var commandResult = await GetCommandResultLines("powermt display dev=all", progress, cancellationToken, false, false);
            if (commandResult == null)
            {
                return null;
            }

            List<PowerPathConfig> powerPathConfigs = new List<PowerPathConfig>();

            PowerPathConfig ppc = new PowerPathConfig();

            // Becomes true at a separator line. Until the next blank line, other lines are then
            // read as path rows.
            bool headerFound = false;
            foreach (var line in commandResult)
            {
                // A blank line closes the current block. It is kept only if it had a pseudo name,
                // and the header state is reset for the next device.
                if (string.IsNullOrEmpty(line))
                {
                    if (!String.IsNullOrWhiteSpace(ppc.PseudoName))
                    {
                        powerPathConfigs.Add(ppc);
                    }
                    headerFound = false;
                    ppc = new PowerPathConfig();
                }
                else if (line.StartsWith("Pseudo name="))
                {
                    // The value starts right after the '='.
                    ppc.PseudoName = line.Substring("Pseudo name=".Length);
                }
                else if (line.StartsWith("Unity ID="))
                {
                    // Each ID value is everything after its "=", kept as written.
                    ppc.UnityId = line.Substring("Unity ID=".Length);
                }
                else if (line.StartsWith("Symmetrix ID="))
                {
                    ppc.SymmetrixId = line.Substring("Symmetrix ID=".Length);
                }
                else if (line.StartsWith("Logical device ID="))
                {
                    ppc.LogicalDeviceId = line.Substring("Logical device ID=".Length);
                }
                else if (line.StartsWith("Device WWN="))
                {
                    ppc.DeviceWwn = line.Substring("Device WWN=".Length);
                }
                else if (line.StartsWith("state="))
                {
                    // state=alive; policy=ADB; priority=0; queued-IOs=0; protocol=SCSI; savePersist=null
                    foreach (var state in line.Split(new[] {';'}))
                    {
                        // For "state=alive; policy=ADB; priority=0; queued-IOs=0; protocol=SCSI",
                        // this gives State "alive", Policy "ADB", QueueIos "0" and Protocol
                        // "SCSI". Priority and savePersist are not kept.
                        var stateTrim = state.Trim();
                        if (stateTrim.StartsWith("state="))
                        {
                            ppc.State = stateTrim.Substring("state=".Length);
                        } else if (stateTrim.StartsWith("policy="))
                        {
                            ppc.Policy = stateTrim.Substring("policy=".Length);
                        } else if (stateTrim.StartsWith("queued-IOs="))
                        {
                            ppc.QueueIos = stateTrim.Substring("queued-IOs=".Length);
                        } else if (stateTrim.StartsWith("protocol="))
                        {
                            ppc.Protocol = stateTrim.Substring("protocol=".Length);
                        }
                    }
                }

                // Owner: default=SP A, current=SP A	Array failover mode: 1
                else if (line.StartsWith("Owner: default="))
                {
                    // For "Owner: default=SP A, current=SP A\tArray failover mode: 1", this gives
                    // OwnerDefault "SP A", OwnerCurrent "SP A" and ArrayFailoverMode "1". It
                    // relies on both ", current=" and a tab before "Array failover mode: " being
                    // present.
                    ppc.OwnerDefault = line.Substring("Owner: default=".Length, line.IndexOf(", current=", StringComparison.Ordinal) - ("Owner: default=".Length));
                    ppc.OwnerCurrent = line.Substring(
                        line.IndexOf(", current=", StringComparison.Ordinal) + ", current=".Length, 
                        line.IndexOf("\tArray failover mode: ", StringComparison.Ordinal) - (line.IndexOf(", current=", StringComparison.Ordinal) + ", current=".Length)
                        );
                    ppc.ArrayFailoverMode = line.Substring(line.IndexOf("\tArray failover mode: ", StringComparison.Ordinal) + "\tArray failover mode: ".Length);
                }
                else if (line.StartsWith("==") || line.StartsWith("--") || line.StartsWith("##"))
                {
                    // The "###" column title line also starts with "##", so it lands here and not
                    // in the path branch.
                    headerFound = true;
                }
                /*
                Path lines after the header, for example:
                ==============================================================================
-
    ----- Host -------- - Stor -           -- I/O Path --  -- Stats --
### HW Path                I/O Paths    Interf.   Mode    State  Q-IOs Errors
==============================================================================
  4 scsi0                  002 HBA/CL      1383  XX21421 C      0      0
  4 scsi1                  002 HBA/CL      1383  XX21421 C      0      0
                 */
                else if (headerFound)
                {
                    // Splitting on whitespace, commas and semicolons turns "4 scsi0 002 HBA/CL
                    // 1383 XX21421 C 0 0" into exactly nine tokens.
                    var cols = line.Split(new[] { ' ', '\t', '\r', '\n', ',', ';' }, StringSplitOptions.RemoveEmptyEntries);

                    // Must have 9 values, or skip it
                    if (cols.Length >= 9)
                    {
                            // Columns are assigned by position, so for the example row HostNo is
                            // "4", IoPathState is "C" and StatsErrors is "0". Tokens past the
                            // ninth are ignored.
                            PowerPathPath ppp = new PowerPathPath()
                            {
                                HostNo = cols[0],
                                HostHwPath = cols[1], // Can be both hba or port name of cna device
                                HostIoPaths = cols[2],
                                StorInterfaceAttr = cols[3],
                                StorInterface = cols[4],
                                IoPathMode = cols[5],
                                IoPathState = cols[6],
                                StatsQios = cols[7],
                                StatsErrors = cols[8],
                            };
                            // Paths stays null for a device with no qualifying rows.
                            if (ppc.Paths == null)
                                ppc.Paths = new List<PowerPathPath>();
                            ppc.Paths.Add(ppp);

                    }
                }
            }

            // Output does not have to end with a blank line, so the last block is closed here
            // under the same pseudo-name rule.
            if (!String.IsNullOrWhiteSpace(ppc.PseudoName))
            {
                powerPathConfigs.Add(ppc);
            }

            // No named device yields null, like "not installed".
            return powerPathConfigs.Any() ? powerPathConfigs : null;
        }
    }
}
