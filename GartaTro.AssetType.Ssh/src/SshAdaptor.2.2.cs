/*
 * Collects Linux disk, LVM, device-mapper, swap, virtualization and GPU details by running shell
 * commands through Connector and parsing their text output, as one part of the partial SshAdaptor
 * class. Most commands run with SshExecOptions.Optional, and a null result usually makes a parser
 * return null or an empty value instead of throwing. GetCommandResultLines and GetValue are the
 * shared helpers: the first splits command output into lines, the second pulls labelled values out
 * of them. ParseLvm builds volume groups plus lookups keyed by device path, and ParseDevMapper
 * maps /dev/mapper names to their targets. FillGpuInformation picks the Nvidia or AMD path,
 * reports progress in steps, and stores the result in the shared _info field.
 */
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Ssh.Configuration;
using GartaTro.AssetType.Ssh.DataModel;
using GartaTro.AssetType.Ssh.DataModel.Disk;
using GartaTro.AssetType.Ssh.Models;
using GartaTro.Collector.Common.Interfaces;
using Newtonsoft.Json;
using GartaTro.AssetType.Ssh.Contracts;
using GartaTro.AssetType.Ssh.DataModel.GPU;
using GartaTro.AssetType.Ssh.Resources;
using GartaTro.Collector.Common.Progress;

namespace GartaTro.AssetType.Ssh
{
    /// <summary>
    /// GartaTro Collector asset type collector implementation for Ssh
    /// </summary>
    public partial class SshAdaptor : AssetAdaptorBase
    {
        /// <summary>
        /// Reads 'vgdisplay -v --units B' once and returns the volume groups plus two lookups:
        /// deviceReference keyed by /dev/mapper path, and dmLvms keyed by dm name. All three are
        /// null when vgdisplay is not installed or its output is null. When there is output but no
        /// recognised sections, the collections come back empty.
        /// </summary>
        private async Task<(Dictionary<string, LinuxDeviceReference> deviceReference, Dictionary<string, LvmVolume> dmLvms, List<LvmVolumeGroup> groups)> ParseLvm(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            if (!await IsCommandInstalled("vgdisplay", cancellationToken))
                return (null, null, null);
            Dictionary<string, LinuxDeviceReference> deviceReference = new Dictionary<string, LinuxDeviceReference>();
            Dictionary<string, LvmVolume> dmLvms = new Dictionary<string, LvmVolume>();
            List<LvmVolumeGroup> groups = new List<LvmVolumeGroup>();

            string vgdisplayMultiResult = await Connector.ExecuteSudoCommand("vgdisplay -v --units B", progress, cancellationToken, SshExecOptions.Optional, 30);
            if (vgdisplayMultiResult == null)
                return (null, null, null);
            // Each section of the verbose output starts with an indented '---' header, so
            // splitting on a newline followed by '  ---' gives one chunk per section. The very
            // first section has no newline before it and keeps its leading '---', which the
            // TrimStart and the next split handle the same way.
            string[] distinctVgDisplayOutput = vgdisplayMultiResult.Split(new [] { "\n  ---" }, StringSplitOptions.RemoveEmptyEntries);

            // Logical and physical volume sections are attached to whichever group header came
            // last, so the order of the output matters. This placeholder only receives sections
            // that appear before any 'Volume group' header, and it is never added to groups, so
            // those sections are dropped.
            LvmVolumeGroup volumeGroup = new LvmVolumeGroup();
            foreach(string entry in distinctVgDisplayOutput)
            {
                // Splitting the trimmed chunk on '---' separates the header text from the body,
                // and a chunk with no body is skipped. Example: '--- Volume group ---\n  VG Name
                // vg0' yields ' Volume group ' followed by the remaining lines.
                string[] entries = entry.TrimStart().Split(new [] { "---" }, StringSplitOptions.RemoveEmptyEntries);
                if(entries.Length < 2)
                    continue;
                string part = entries.First().Trim().ToLower();
                switch(part)
                {
                    case "volume group":
                        // The lines are trimmed so that GetValue can match each label at the very
                        // start of a line.
                        string[] results = entry.Split(new [] {Environment.NewLine, "\n"}, StringSplitOptions.RemoveEmptyEntries).Select(l => l.Trim()).ToArray();
                        string vgName = GetValue(results, "VG Name");
                        string vgUuid = GetValue(results, "VG UUID");
                        string peSize = GetValue(results, "PE Size");
                        // ReSharper disable once UnusedVariable
                        string vgSize = GetValue(results, "VG Size");
                        // Units are bytes, so a PE Size of '4194304.00 B' parses to 4194304 and is
                        // stored divided by 512, which gives 8192. A value that fails to parse, or
                        // a missing label, leaves 0.
                        double.TryParse(peSize.Split(' ').First(), out double peSizeValue);
                        LvmVolumeGroup group = new LvmVolumeGroup
                        {
                            Name = vgName,
                            Uuid = vgUuid,
                            PeSize = (ulong)(peSizeValue / 512)
                        };
                        volumeGroup = group;
                        groups.Add(group);
                        break;

                    case "logical volume":
                        string[] resultsLv = entry.Split(new[] { Environment.NewLine, "\n" }, StringSplitOptions.RemoveEmptyEntries).Select(l => l.Trim()).ToArray();
                        string lvPath = GetValue(resultsLv, "LV Path");
                        string lvName = GetValue(resultsLv, "LV Name");
                        string lvuuid = GetValue(resultsLv, "LV UUID");
                        string vgName2 = GetValue(resultsLv, "VG Name");
                        string size4 = GetValue(resultsLv, "LV Size");
                        string blockDevice = GetValue(resultsLv, "Block device");
                        // LV Size is a plain byte count here, so '10737418240 B' gives
                        // 10737418240. A failed parse or a missing label gives 0.
                        ulong.TryParse(size4.Split(' ').First(), out ulong lvSize);
                        // Block device holds major:minor, so '253:0' becomes MapsToDm 'dm-0'.
                        // Without a colon, MapsToDm stays null and the volume is later left out of
                        // dmLvms.
                        string[] cutup = blockDevice.Split(':');
                        LvmVolume volume = new LvmVolume
                        {
                            Name = lvName,
                            Uuid = lvuuid,
                            Path = lvPath,
                            Size = lvSize,
                            MapsToDm = cutup.Length > 1 ? "dm-" + cutup[1] : null
                        };

                        if(volumeGroup.LogicalVolumes == null)
                            volumeGroup.LogicalVolumes = new List<LvmVolume>();
                        volumeGroup.LogicalVolumes.Add(volume);
                        break;
                    case "physical volumes":
                        string[] results3 = entry.Split(new[] { Environment.NewLine, "\n" }, StringSplitOptions.RemoveEmptyEntries).Select(l => l.Trim()).ToArray();
                        string pvPath = GetValue(results3, "PV Path");
                        string pvName = GetValue(results3, "PV Name");
                        string pvuuid = GetValue(results3, "PV UUID");
                        // The value looks like '2559 / 0', and ulong.TryParse accepts the
                        // surrounding spaces, so Total is 2559 and Free is 0. When the label is
                        // missing, the single empty piece fails to parse and both values are 0.
                        string[] peUsedInfo = GetValue(results3, "Total PE / Free PE").Split(new [] { '/' });
                        ulong.TryParse(peUsedInfo.First(), out ulong pvTotal);
                        ulong.TryParse(peUsedInfo.Last(), out ulong pvFree);
                        LvmPhysicalVolume physicalVolume = new LvmPhysicalVolume
                        {
                            Name = pvName,
                            Uuid = pvuuid,
                            Free = pvFree,
                            Total = pvTotal,
                        };
                        if(volumeGroup.PhysicalVolumes == null)
                            volumeGroup.PhysicalVolumes = new List<LvmPhysicalVolume>();
                        volumeGroup.PhysicalVolumes.Add(physicalVolume);
                        break;
                }
            }

            // Runs only after every section has been parsed, so each volume is keyed under its
            // group's final name. A group with no logical volumes iterates an empty list and adds
            // nothing.
            foreach (LvmVolumeGroup group in groups)
                foreach (LvmVolume volume in group.LogicalVolumes ?? new List<LvmVolume>())
                {
                    // Dashes are doubled in both names before the /dev/mapper path is built, as
                    // device-mapper does, so a name containing "-" has "--" in the key. A
                    // repeated key overwrites the earlier entry.
                    string vgName = group.Name.Replace("-","--");
                    string lvName = volume.Name.Replace("-","--");
                    // Example: group 'vg-data' with volume 'lv_root' gives the key
                    // '/dev/mapper/vg--data-lv_root'.
                    string cutIt = "/dev/mapper/" + vgName + "-" + lvName;
                    deviceReference[cutIt] = new LinuxDeviceReference
                    {
                        LvmVolume = volume
                    };

                    if(!string.IsNullOrWhiteSpace(volume.MapsToDm))
                    {
                        // Each volume is stored under both 'dm-0' and '/dev/dm-0', so it can be
                        // looked up by either form. A later volume with the same dm name replaces
                        // the earlier one.
                        dmLvms[volume.MapsToDm] = volume;
                        dmLvms["/dev/" + volume.MapsToDm] = volume;
                    }
                }

            return (deviceReference, dmLvms, groups);
        }

        private async Task<List<string>> ParseSwaps(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // Keeps only the first column of /proc/swaps, the swap device or file path.
            string[] output1 = await GetCommandResultLines("cat /proc/swaps | awk '{ print $1 }'", progress, cancellationToken);
            if(output1 == null)
                return null;
            // Drops blank lines and the 'Filename' header, and returns null rather than an empty
            // list when no swap is listed or the command failed.
            List<string> swaps = output1.Where(line => !string.IsNullOrWhiteSpace(line) && line != "Filename").ToList();
            return swaps.Any() ? swaps : null;
        }

        /// <summary>
        /// Runs the command without sudo and splits its output on CRLF or LF. The optional flag
        /// selects SshExecOptions.Optional, and a null connector result comes back as null, so
        /// callers must check before indexing. With removeEmptyLines false, blank lines are kept,
        /// so line positions match the raw output.
        /// </summary>
        private async Task<string[]> GetCommandResultLines(string command, IProgress<IProgressDetails> progress, CancellationToken cancellationToken, bool optional = true, bool removeEmptyLines = true)
        {
            string result = await Connector.ExecuteCommand(command, progress, cancellationToken, optional ? SshExecOptions.Optional : SshExecOptions.None);
            return result?.Split(new[] { Environment.NewLine, "\n" }, removeEmptyLines ? StringSplitOptions.RemoveEmptyEntries : StringSplitOptions.None);
        }

        /// <summary>
        /// Find scsi_id command.
        /// 
        /// In the 2.6 kernel tree (2.6.x) the command is at /sbin/scsi_id.
        /// In the 2.4 kernel tree (2.4.x) the command is at /lib/udev/scsi_id.
        /// The command may be different between distros.
        /// 
        /// Example: 
        /// <example>
        ///     SSH adaptor connection instance.
        ///     connection = ...
        /// 
        ///     Find the scsi_id command on the Linux system.
        ///     string scsiId = await FindScsiId();
        /// </example>
        /// </summary>
        /// <returns>The scsi_id command or empty string.</returns>
        private async Task<string> FindScsiId(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            bool foundScsiId = false;
            string scsiId = string.Empty;

            // Check if scsi_id command is installed.
            bool isInstalled = await IsCommandInstalled("scsi_id", cancellationToken);
            if(!isInstalled)
                return string.Empty;

            // Find the location where scsi_id is installed
            string[] scsi_id_lines = await GetCommandResultLines("\"if which scsi_id; then echo \\\"found\\\"; else echo \\\"not found\\\"; fi\"", progress, cancellationToken);
            // The found branch keeps the first output line, the path printed by which, and the
            // last line is compared after quotes are removed.
            if((scsi_id_lines != null) && (scsi_id_lines.Length >= 2) && scsi_id_lines.Last().Replace("\"","") == "found")
            {
                foundScsiId = true;
                scsiId = scsi_id_lines[0];
            }

            if(!foundScsiId)
            {
                // Fallback when which gave no usable answer: a sudo shell test for an executable
                // file at /lib/udev/scsi_id. A null result ends the search with an empty string,
                // and any echoed text other than the bare word found leaves scsiId empty.
                string output = await Connector.ExecuteSudoCommand("if [ -x /lib/udev/scsi_id ]; then echo \"found\"; else echo \"not found\"; fi", progress, cancellationToken, SshExecOptions.Optional);
                if(output == null)
                    return string.Empty;
                if(output.Replace("\"","") == "found")
                {
                    foundScsiId = true;
                    scsiId = "/lib/udev/scsi_id";
                }
            }

            if(foundScsiId)
                Trace.Info($"Found scsi_id command at '{scsiId}'.");
            else
                Trace.Warn("Failed to find scsi_id command.");

            // An empty string, never null, signals that no scsi_id was located.
            return scsiId;
        }

        //
        // Possible to use the sysfs ?
        // 
        private async Task<SysFsInfo> FindSysfs(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // Ex: sysfs              sysfs       0   0     0  0% /sys

            string[] results = await GetCommandResultLines("df -lPaT", progress, cancellationToken);
            if(results == null || results.Length == 0)
                return null;
            // Only the first line that starts with 'sysfs' is examined.
            var line = results.FirstOrDefault(l => l.StartsWith("sysfs"));
            if(line == null)
                return null;
            // With -P and -T, df prints seven columns: filesystem, type, blocks, used, available,
            // capacity and mount point. The example line splits into 'sysfs', 'sysfs', '0', '0',
            // '0', '0%' and '/sys', so MountOn becomes '/sys'. Any other field count, or a type
            // other than sysfs, returns null.
            var items = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if(items.Length != 7 || items[1] != "sysfs")
                return null;
            var sysfs = new SysFsInfo();
            sysfs.MountOn = items[6];

            return sysfs;
        }

        /// <summary>
        /// Finds the first line whose trimmed text starts with the label and returns what follows,
        /// skipping one separator character and trimming. Example: 'VG Name   vg0' with label 'VG
        /// Name' gives 'vg0'. The offset assumes the line has no leading spaces, which holds
        /// because the callers pass trimmed lines. A missing label yields an empty string, which
        /// callers then split and parse to 0, and an empty label returns the first line.
        /// </summary>
        private static string GetValue(IEnumerable<string> lines, string label)
        {
            if(string.IsNullOrEmpty(label)) return lines?.First();
            var line = lines?.FirstOrDefault(i => i.Trim().StartsWith(label));
            return line != null ? line.Substring(label.Length + 1).Trim() : string.Empty;
        }

        /// <summary>
        /// Get slaves from target directory
        /// </summary>
        /// <param name="slavesDir">Target directory</param>
        /// <param name="progress">Operation progress</param>
        /// <param name="cancellationToken">Operation cancellation</param>
        /// <returns>List of slaves</returns>
        public Task<List<string>> GetSlaves(string slavesDir, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // Delegates straight to ListFolder with no filtering of the entries.
            return ListFolder(slavesDir, progress, cancellationToken);
        }

        /// <summary>
        /// Get partitions for device.
        /// </summary>
        /// <param name="dir"></param>
        /// <param name="device"></param>
        /// <param name="parent"></param>
        /// <param name="progress">Operation progress</param>
        /// <param name="cancellationToken">Operation cancellation</param>
        /// <returns></returns>
        public async Task<List<LinuxPartition>> GetPartitions(string dir, string device,
            SysBlockDevice parent, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            var partitions = new List<LinuxPartition>();

            List<string> partitionList = await ListFolder(dir, progress, cancellationToken);
            // Only entries whose name begins with the device name count as partitions, so device
            // 'sda' keeps 'sda1' and 'sda2' from the listing of dir.
            foreach(var entry in partitionList.Where(e => e.StartsWith(device)))
            {
                bool partitionExists = await DoesFileExist("/dev/" + entry, progress, cancellationToken);
                // CCISS scenario, is by default in the path utilizing '!' character:
                // ../../blocks/cciss\!c0d0/cciss\!c0d0p1 there for we fix this scenario then try again:
                if(!partitionExists && entry.Contains("!"))
                    partitionExists = await DoesFileExist("/dev/" + entry.Replace('!', '/'), progress, cancellationToken);

                // An entry with no /dev node, even after the '!' to '/' retry, is only logged and
                // skipped. A partition that is kept is built from the original entry name,
                // including any '!'.
                if(partitionExists)
                {
                    LinuxPartition p = new LinuxPartition(dir, entry, parent);
                    partitions.Add(p);
                }
                else
                    Trace.Warn("Partition " + entry + " does not have a corresponding /dev/" + entry + " entry.");
            }

            return partitions;
        }

        /// <summary>
        /// Is the system virtual, i.e. Virtual Machine?
        /// </summary>
        /// <param name="progress">Operation progress</param>
        /// <param name="cancellationToken">Operation cancellation</param>
        /// <returns>True if system is virtual.</returns>
        public async Task<bool> CheckIfVirtual(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // The checks run in order, and the first positive one returns true. Later commands run
            // only when the earlier ones find nothing, so false means none of them matched.
            string[] lines = (await GetFileContent("/proc/scsi/scsi", progress, cancellationToken))?.Split(new[] { Environment.NewLine, "\n" }, StringSplitOptions.RemoveEmptyEntries);

            //
            // Detect EvteTo virtual disk
            //
            if(lines != null && lines.Select(line => line.ToUpper()).Any(upper => upper.Contains("VENDOR: NECVMWAR MODEL: EVTETO IDE CDR10") || (upper.Contains("VENDOR: EVTETO   MODEL: VIRTUAL DISK") && !upper.Contains("FLOPPY") && !upper.Contains("CDROM"))))
                return true;

            //
            // Check Parallels Virtual Platform with smbios
            //
            string dmidecodeOutput = await Connector.ExecuteCommand("dmidecode | grep \"No SMBIOS nor DMI entry point found\"", progress, cancellationToken, SshExecOptions.Optional);

            // grep filters dmidecode output down to a single message, so any remaining output
            // containing 'No SMBIOS' is taken as virtual. A null or blank result moves on to the
            // Xen checks.
            if(!string.IsNullOrWhiteSpace(dmidecodeOutput) && dmidecodeOutput.Contains("No SMBIOS"))
                return true;

            //
            // Check for Xen
            //
            // Ex: [    0.000000] Xen version 3.1.2-1.el5_1.2.
            // Ex: [    0.008022] Booting paravirtualized kernel on Xen
            // Ex: [    0.022333] Xen virtual console successfully installed as xvc0
            // Ex: [    0.022348] Event channel for XVC0 is 1
            // Ex: [    0.165437] Initialising Xen virtual block driver
            // Ex: [    0.201671] Initialising Xen virtual ethernet driver
            //
            string[] dmesgOutput = await GetCommandResultLines("dmesg | grep -i \"Initialising Xen virtual ethernet driver\"", progress, cancellationToken);
            if(dmesgOutput != null && dmesgOutput.Any(line => line.ToUpper().Contains("XEN")))
                return true;

            // The same search runs against /var/log/dmesg, so the message is also found in the
            // saved log when the live dmesg output lacks it. This result is the final answer.
            string[] catOutput = await GetCommandResultLines("cat /var/log/dmesg | grep -i \"Initialising Xen virtual ethernet driver\"", progress, cancellationToken);
            return catOutput != null && catOutput.Any(line => line.ToUpper().Contains("XEN"));
        }

        /// <summary>
        /// Builds a map from /dev/mapper path to device target, trying find first and falling back
        /// to dmsetup only when find yields no entries. Null is returned when find fails, or when
        /// find gave nothing and dmsetup then fails.
        /// </summary>
        public async Task<IDictionary<string, string>> ParseDevMapper(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            IDictionary<string, string> devMapper = new Dictionary<string, string>();

            //
            // First try using the find command to lookup each file symbolic links with Inode information.
            //
            /*
             Ex: find /dev/mapper -type l -ls
             1761810      0 lrwxrwxrwx   1 root     root           15 Jan 10 13:33 /dev/mapper/vg_csp3128020-lv_swap -> ../../dm-0
             1761805      0 lrwxrwxrwx   1 root     root            7 Jan 10 13:33 /dev/mapper/VolGroup00-LogVol00 -> ../dm-1
             894921      0 lrwxrwxrwx   1 root     root            7 Jan 10 13:33 /dev/mapper/test01_volume -> ../dm-5
            */
            string[] output = await GetCommandResultLines("find /dev/mapper -type l -ls", progress, cancellationToken);

            if(output == null)
                return null;

            foreach(var line in output)
            {
                //
                // Parse find command results
                //
                int i0 = line.IndexOf(" -> ", StringComparison.Ordinal);
                if(i0 < 0) continue;
                var i1 = i0 - 1;
                if(i1 >= 0)
                {
                    var i2 = line.Substring(0, i1).LastIndexOf(' ');
                    var key = line.Substring(i2 + 1, i0 - (i2 + 1));
                    if(key.Length == 0) continue;
                    var val = line.Substring(i0 + 4, line.Length - (i0 + 4));
                    // A target starting with '../' loses those three characters and gets the
                    // /dev/mapper/ prefix, so '../dm-1' becomes '/dev/mapper/dm-1' and
                    // '../../dm-0' becomes '/dev/mapper/../dm-0'. Other targets are kept as they
                    // are.
                    devMapper.Add(key, val.StartsWith("../") ? "/dev/mapper/" + val.Substring(3, val.Length - 3) : val);
                }
            }

            if(devMapper.Count > 0)
                return devMapper;

            //
            // Use dmsetup command to lookup the /dev/mapper file information.
            //

            output = await GetCommandResultLines("/sbin/dmsetup ls", progress, cancellationToken);

            if(output == null)
                return null;

            foreach(var line in output)
            {
                //
                // Ex: dmsetup ls
                // VolGroup00-LogVol01    (253, 0)
                // 
                // Ex: dmsetup ls | awk '{ print $1"\t"$2 }'
                // VolGroup00-LogVol01	(253:0)
                //
                // Ex: /sbin/dmsetup ls
                // vg_csp3128020-lv_swap	(253, 0)
                //

                var mi = line.IndexOf("(", StringComparison.Ordinal);
                if(mi == -1) continue;
                var mj = line.IndexOf(",", mi + 1, StringComparison.Ordinal);
                if(mj == -1) // debian v4.0
                {
                    mj = line.IndexOf(":", mi + 1, StringComparison.Ordinal);
                    if(mj == -1) continue;
                }
                var mk = line.IndexOf(")", mj + 1, StringComparison.Ordinal);
                if(mk == -1) continue;
                // For 'vg_csp3128020-lv_swap\t(253, 0)', mi is the '(' and the key is the text
                // before the character preceding it, trimmed. mj is the comma, or the colon in the
                // '(253:0)' form, and the trimmed text between mj and ')' is the value '0'. The
                // entry maps '/dev/mapper/vg_csp3128020-lv_swap' to '/dev/mapper/dm-0'.
                var key = line.Substring(0, mi - 1).Trim();
                var vkey = "/dev/mapper/" + key;
                var val = line.Substring(mj + 1, mk - mj - 1).Trim();
                if(string.IsNullOrWhiteSpace(val)) continue;
                devMapper.Add(vkey, "/dev/mapper/dm-" + val);
            }

            return devMapper;
        }

        private async Task FillGpuInformation(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // Progress is split into two steps: the vendor probe and the detail collection.
            var stepProgress = new StepProgressHandler(progress, 2, Trace);

            var gpuProviderVendor = await Connector.ExecuteCommand("nvidia-smi -i 0 --query-gpu=name --format=csv,noheader", 
                stepProgress.NextStepProgress(Language.GetGPUProvider_step), cancellationToken, SshExecOptions.Optional);
            // Only an answer containing NVIDIA selects the Nvidia path. Anything else, including a
            // null result from the optional probe when nvidia-smi is absent, goes to the rocm-smi
            // path.
            if (gpuProviderVendor != null && gpuProviderVendor.Trim() != "" && 
                gpuProviderVendor.ToUpperInvariant().Contains("NVIDIA"))
                await GetNvidiaGpuInfoAsync(stepProgress.NextStepProgress(Language.GetGPUFields_Step), cancellationToken);
            else
                await GetAmdGpuMainInfo(stepProgress.NextStepProgress(Language.GetGPUFields_Step), cancellationToken);
            
            stepProgress.Complete();
        }

        private async Task GetNvidiaGpuInfoAsync(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            var gpuInfo = await Connector.ExecuteCommand("nvidia-smi -i 0 --query-gpu=name,driver_version,vbios_version --format=csv,noheader",
                progress, cancellationToken);
            if (string.IsNullOrWhiteSpace(gpuInfo))
                return;

            // The output is one CSV line for GPU 0, so the comma-separated fields are, in order,
            // model name, driver version and BIOS version.
            var gpuInfoEntries = gpuInfo.Split(',');

            var gpuNvidiaInformation = new SshGPUInformation()
            {
                Vendor = "Nvidia",
                ModelName = gpuInfoEntries[0].Trim(),
                DriverVersion = gpuInfoEntries[1].Trim(),
                BIOSVersion = gpuInfoEntries[2].Trim()
            };

            // Per-GPU details are filled in before the object is assigned, so _info receives it
            // only after that step returns.
            await GetNvidiaGpuDetailsAsync(progress, gpuNvidiaInformation, cancellationToken);
                
            _info.GPUInformation = gpuNvidiaInformation;
        }

        private async Task GetNvidiaGpuDetailsAsync(IProgress<IProgressDetails> progress, SshGPUInformation gpuInfo, CancellationToken cancellationToken)
        {
            var stepProgress = new StepProgressHandler(progress, 2, Trace);
            Trace.Debug("Collecting Nvidia GPUs information...");

            var gpuNumber = await Connector.ExecuteCommand("nvidia-smi --query-gpu=uuid,pci.bus,memory.total,power.max_limit,serial --format=csv,noheader",
                progress, cancellationToken);
            if (string.IsNullOrWhiteSpace(gpuNumber))
                return;

            gpuInfo.GPUDetails = new List<GPUDetail>();
            // The query prints one CSV line per GPU, and each line becomes one GPUDetail in output
            // order. The voltage and core steps later pair their readings with these entries by
            // position.
            var gpuNumberParts = gpuNumber.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var gpuNumberPart in gpuNumberParts)
            {
                var gpuNumberEntries = gpuNumberPart.Split(',');
                gpuInfo.GPUDetails.Add(new GPUDetail
                {
                    Id = gpuNumberEntries[0].Trim(),
                    PCIBus = gpuNumberEntries[1].Trim(),
                    MemoryTotalBytes = Convert.ToInt64(gpuNumberEntries[2].Trim().Split(' ').First()) * 1000000,
                    PowerMaximumLimitWatts = Convert.ToDouble(gpuNumberEntries[3].Trim().Split(' ').First()),
                    SerialNumber = gpuNumberEntries[4].Trim(),
                });
            }
                
            await AddVoltageToNvidiaGpuInfoAsync(gpuInfo, stepProgress.NextStepProgress(Language.GetNvidiaGPUVoltage_Step), cancellationToken);
            await AddNvidiaCudaCoresInfoAsync(gpuInfo, stepProgress.NextStepProgress(Language.GetNvidiaGPUCudaCores_Step), cancellationToken);
            
            stepProgress.Complete();
        }

        private async Task AddVoltageToNvidiaGpuInfoAsync(SshGPUInformation gpuInfo,
            IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Trace.Debug("Collecting Nvidia voltages...");

            var gpuVoltage = await Connector.ExecuteCommand("nvidia-smi -q -d VOLTAGE",
                progress, cancellationToken);
            if (string.IsNullOrWhiteSpace(gpuVoltage))
                return;

            var voltageGraphicLines =
                gpuVoltage.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries)
                    .Where(entry => entry.ToLowerInvariant().Contains("graphics"))
                    .Select(entry => entry.Trim()).ToList();
            // Only lines mentioning 'graphics' are kept, and they are paired with GPUDetails by
            // position. When the counts differ, no voltage is set on any GPU.
            if (voltageGraphicLines.Count != gpuInfo.GPUDetails.Count)
                return;

            var index = 0;
            foreach (var gpuDetail in gpuInfo.GPUDetails)
            {
                // Example: 'Graphics : 881.250 mV' takes the text after the last colon, '881.250
                // mV', then its first token, giving 881.25.
                var voltageFromLine = voltageGraphicLines[index].Split(':').Last().Trim().Split(' ').First();
                gpuDetail.VoltageMv = Convert.ToDouble(voltageFromLine);
                index++;
            }
        }

        private async Task AddNvidiaCudaCoresInfoAsync(SshGPUInformation gpuInfo,
            IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // Any exception from the command or the parsing is caught and only logged, so a
            // failure here leaves the already collected GPU data in place.
            try
            {
                Trace.Debug("Collecting Nvidia cores...");

                var gpuCores = await Connector.ExecuteSudoCommand("nvidia-settings -q CUDACores -t",
                    progress, cancellationToken, SshExecOptions.Optional);
                if (string.IsNullOrWhiteSpace(gpuCores))
                    return;

                var gpuCoresEntries =
                    gpuCores.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(entry => entry.Trim()).ToList();
                if (gpuCoresEntries.Count != gpuInfo.GPUDetails.Count)
                    return;

                short index = 0;
                foreach (var gpuDetail in gpuInfo.GPUDetails)
                {
                    // Each output line holds one core count, matched to GPUDetails by position
                    // once the counts agree. An unparsable line leaves that GPU's Cores unchanged.
                    if (int.TryParse(gpuCoresEntries[index], out var cores)) 
                        gpuDetail.Cores = cores;
                    index++;
                }
            }
            catch (Exception)
            {
                Trace.Warn("It was not possible to obtain the number of cores for Nvidia GPUs.");
            }
        }

        private async Task GetAmdGpuMainInfo(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            var gpuAll = await Connector.ExecuteCommand("rocm-smi -cutPM -i -v -f -b -s --showmeminfo vram --showmemvendor --showproductname --showserial --showbus --showmemuse --showvoltage --showdriverversion --json",
                progress, cancellationToken, SshExecOptions.Optional);
            if (string.IsNullOrWhiteSpace(gpuAll))
                return;
            
            // The raw JSON text from rocm-smi goes to GetAmdGpuDetails, whose result replaces
            // _info.GPUInformation. Null or blank output returns earlier and leaves _info
            // untouched.
            _info.GPUInformation = GetAmdGpuDetails(gpuAll);
        }
    }
}
