/*
 * Gathers storage and graphics inventory from a Linux host by running shell commands over the SSH
 * connector and parsing their text or JSON output. Disk helpers find the sysfs mount from df, keep
 * only partitions that have a /dev node, and build a map from device-mapper names to their dm
 * targets. CheckIfVirtual tries several probes in turn and stops at the first sign of a
 * hypervisor. GPU collection first asks nvidia-smi for a card name, then takes either the Nvidia
 * path or the rocm-smi (AMD) path, and stores the result in the shared _info.GPUInformation.
 * GetInternalGpuInformation adds lspci VGA data to that same object.
 */
using GartaTro.AssetType.Ssh.ConnectorWrappers;
using GartaTro.AssetType.Ssh.DataModel;
using GartaTro.AssetType.Ssh.DataModel.Disk;
using GartaTro.AssetType.Ssh.DataModel.DataModels.GPU;
using GartaTro.AssetType.Ssh.DataModel.GPU;
using GartaTro.AssetType.Ssh.Resources;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Common;
using GartaTro.Ssh.Client;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.AssetType.Ssh
{
    public partial class SshAdaptor : AssetAdaptorBase
    {
        /// <summary>
        /// Returns null when df gives no output, no line starts with "sysfs", the line does not
        /// split into exactly seven columns, or the type column is not "sysfs". Otherwise the last
        /// column, the mount point, becomes MountOn.
        /// </summary>
        private async Task<SysFsInfo> FindSysfs(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            string[] mounts = await GetCommandResultLines(command: "df -lPaT", progress, cancellationToken);
            if (mounts == null || mounts.Length == 0)
                return null;

            string sysfs = mounts.FirstOrDefault(line => line.StartsWith("sysfs"));
            if (sysfs == null)
                return null;

            // df -P prints one record per line, and -T adds the type column, so a well-formed line
            // has seven columns: filesystem, type, size, used, available, capacity and mount
            // point. For "sysfs sysfs 0 0 0 - /sys" the result is MountOn "/sys". A mount path
            // that contains spaces splits into more than seven columns and is rejected.
            string[] fields = sysfs.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (fields.Length != 7)
                return null;

            return fields[1] != "sysfs" ? null : new SysFsInfo { MountOn = fields[6] };
        }
                       
        /// <summary>
        /// Finds the first line whose trimmed text starts with label and returns what follows the
        /// label and one separator character, trimmed. For "Vendor: Acme" and label "Vendor",
        /// Substring(7) gives " Acme", which becomes "Acme". Returns String.Empty when no line
        /// matches and null when lines is null.
        /// </summary>
        private static string GetValue(IEnumerable<string> lines, string label)
        {
            // With no label the first line is returned as it is; First throws on an empty
            // sequence.
            if (string.IsNullOrEmpty(label))
                return lines?.First();

            string line = lines?.FirstOrDefault(lineItem => lineItem.Trim().StartsWith(label));
            if (line != null)
            {
                string value = line.Trim().Substring(label.Length + 1);
                return value.Trim();
            }
            return String.Empty;
        }

        /// <summary>
        /// Passes straight through to ListFolder, so the result has the same shape and null
        /// behaviour as any other directory listing.
        /// </summary>
        public Task<List<string>> GetSlaves(string slavesDir, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            return ListFolder(slavesDir, progress, cancellationToken);
        }

        /// <summary>
        /// Lists dir and keeps the entries whose names begin with device, e.g. "sda1" and "sda2"
        /// for device "sda". An entry is kept only when a matching node exists under /dev; the
        /// others are logged as warnings and left out, so the list can be shorter than the
        /// directory.
        /// </summary>
        public async Task<List<LinuxPartition>> GetPartitions(string dir, string device, SysBlockDevice parent, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            List<LinuxPartition> partitions = new List<LinuxPartition>();
            List<string> entries = await ListFolder(dir, progress, cancellationToken);
            foreach (string entry in entries.Where(e => e.StartsWith(device)))
            {
                // Check if /dev/<array> exists
                bool exists = await DoesFileExist("/dev/" + entry, progress, cancellationToken);
                if (!exists)
                {
                    // sysfs writes '/' in block device names as '!', so an entry such as
                    // "cciss!c0d0p1" is also tried as /dev/cciss/c0d0p1 before it is rejected.
                    exists = entry.Contains('!');
                    if (exists)
                    {
                        exists = await DoesFileExist("/dev/" + entry.Replace('!', '/'), progress, cancellationToken);
                    }
                }

                if (exists)
                {
                    LinuxPartition partition = new LinuxPartition(dir, entry, parent);
                    partitions.Add(partition);
                    continue;
                }
                Trace.Warn($"Partition {entry} does not have a corresponding /dev/{entry} entry.");
            }
            return partitions;
        }

        /// <summary>
        /// Runs its probes from cheapest to most expensive and returns true on the first hit: a
        /// EvteTo string in /proc/scsi/scsi, missing SMBIOS/DMI data from dmidecode, then
        /// hypervisor lines in the live dmesg output and in the saved /var/log/dmesg. It returns
        /// false only when every probe comes back empty.
        /// </summary>
        public async Task<bool> CheckIfVirtual(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            string[] scsiDevices = (await GetFileContent("/proc/scsi/scsi", progress, cancellationToken))?.Split(new[] { Environment.NewLine, "\n" }, StringSplitOptions.RemoveEmptyEntries);
            if (scsiDevices != null)
            {
                // The match ignores case, so any SCSI model or vendor line that contains "evteto"
                // in any letter case counts as virtual.
                bool fromEvteTo = scsiDevices.Any(line => line.IndexOf("EVTETO", StringComparison.InvariantCultureIgnoreCase) >= 0);
                if (fromEvteTo)
                    return true;
            }

            // Check for Xen. Example:
            // $ dmidecode | grep "No SMBIOS nor DMI entry point found"
            // No SMBIOS nor DMI entry point found, sorry.
            ISshCommand command = CommandFactory.CreateCommand($@"dmidecode | grep ""No SMBIOS nor DMI entry point found""", SshCommandOptions.None);
            // dmidecode needs the Administrator option to read firmware tables. The grep leaves
            // output only when dmidecode reports that no SMBIOS entry point exists, which is taken
            // as a sign of a Xen guest.
            string result = await Connector.ExecuteCommand(command, progress, cancellationToken);
            if (!string.IsNullOrWhiteSpace(result))
            {
                if (result.Contains("No SMBIOS"))
                {
                    return true;
                }
            }

            // Check for Citrix XenServer
            string[] lines = await GetCommandResultLines(command: $@"dmesg | grep -iE ""Xen virtual ethernet driver|Hypervisor detected""", progress, cancellationToken);
            if (lines != null && lines.Any())
                return true;

            // The live ring buffer may have wrapped since boot, so the boot-time copy on disk is
            // checked as a second chance.
            lines = await GetCommandResultLines(command: $@"cat /var/log/dmesg | grep -iE ""Xen virtual ethernet driver|Hypervisor detected""", progress, cancellationToken);
            if (lines != null && lines.Any())
                return true;

            return false;
        }
        
        /// <summary>
        /// Builds a map from /dev/mapper names to the devices they point at. The symlink listing in
        /// /dev/mapper is used first. dmsetup ls is queried only when that listing yields no links.
        /// Returns null if either command gives no output at all.
        /// </summary>
        public async Task<IDictionary<string, string>> ParseDevMapper(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            IDictionary<string, string> devMapper = new Dictionary<string, string>();
            
            // Device mapper mask points to multiple block devices like /dev/disk/by-id/<something> -> ../../dm-8
            string[] lines = await GetCommandResultLines(command: "find /dev/mapper -type l -ls", progress, cancellationToken);
            if (lines == null)
                return null;

            foreach (string line in lines)
            {
                // A find -ls line ends in "<path> -> <target>", e.g. "... /dev/mapper/vg-root ->
                // ../dm-0". The source path is the text between the last space before the arrow
                // and the arrow itself. Lines without an arrow are skipped.
                int indexOfArrow = line.IndexOf(" -> ", StringComparison.Ordinal);
                if (indexOfArrow < 0) continue;
                int space = indexOfArrow - 1;
                if (space < 0) continue;
                // When the text before the arrow has no space, LastIndexOf returns -1 and the
                // source starts at column 0.
                int index = line.Substring(0, space).LastIndexOf(' ');
                string sourceDevice = line.Substring(index + 1, indexOfArrow - (index + 1));
                if (sourceDevice.Length == 0) continue;
                string target = line.Substring(indexOfArrow + 4, line.Length - (indexOfArrow + 4));
                // A target relative to /dev/mapper, such as "../dm-0", is rewritten as
                // "/dev/mapper/dm-0"; absolute targets are stored unchanged. Dictionary.Add throws
                // if the same source path shows up twice.
                devMapper.Add(sourceDevice, target.StartsWith("../") ? "/dev/mapper/" + target.Substring(3, target.Length - 3) : target);
            }
            
            if (devMapper.Count > 0)
                return devMapper;

            // Device mapped master locks
            lines = await GetCommandResultLines(command: "/sbin/dmsetup ls", progress, cancellationToken);
            if (lines == null)
                return null;

            foreach (string line in lines)
            {
                // Each dmsetup line needs an opening parenthesis, then a comma (or a colon if
                // there is no comma), then a second opening parenthesis; any line missing one of
                // these is skipped.
                int indexOfParanteses = line.IndexOf("(", StringComparison.Ordinal);
                if(indexOfParanteses == -1) continue;

                int indexOfComma = line.IndexOf(",", indexOfParanteses + 1, StringComparison.Ordinal);
                if (indexOfComma == -1)
                {
                    indexOfComma = line.IndexOf(":", indexOfParanteses + 1, StringComparison.Ordinal);
                    if(indexOfComma == -1) continue;
                }

                int indexOfParanteses2 = line.IndexOf("(", indexOfComma + 1, StringComparison.Ordinal);
                if(indexOfParanteses2 == -1) continue;

                // The name is everything before the character that precedes the first '(',
                // trimmed, and it is prefixed with /dev/mapper/ to form the key.
                string topLevelDevice = line.Substring(0, indexOfParanteses - 1).Trim();
                string sourceDevice = "/dev/mapper/" + topLevelDevice;
                // The device text starts after the comma or colon and ends one character
                // before the second '('. Blank results are skipped, and the rest are stored under
                // a "/dev/mapper/dm-" prefix.
                string device = line.Substring(indexOfComma, indexOfParanteses2 - indexOfComma - 1).TrimStart(',', ':').Trim();
                if (string.IsNullOrWhiteSpace(device)) continue;
                string target = "/dev/mapper/dm-" + device;

                devMapper.Add(sourceDevice, target);
            }
            
            return devMapper;
        }

        /// <summary>
        /// Splits progress into two steps: probing for the vendor, then collecting fields. When the
        /// probe's output contains "NVIDIA" in any case, the Nvidia path runs. Any other result,
        /// including empty output when nvidia-smi is missing, falls through to the rocm-smi path.
        /// </summary>
        private async Task FillGpuInformation(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            StepProgressHandler stepProgress = new StepProgressHandler(progress, 2, Trace);
            string nvidiaCardInfoResult = await Connector.ExecuteCommand(
                CommandFactory.CreateCommand($@"nvidia-smi -i 0 --query-gpu=name --format=csv,noheader", SshCommandOptions.None),
                stepProgress.NextStepProgress(Language.GetGPUProvider_step),
                cancellationToken
                );

            if (!string.IsNullOrWhiteSpace(nvidiaCardInfoResult) && nvidiaCardInfoResult.ToUpperInvariant().Contains("NVIDIA"))
                await GetNvidiaGpuInfoAsync(stepProgress.NextStepProgress(Language.GetGPUFields_Step), cancellationToken);
            else
                await GetAmdGpuMainInfo(stepProgress.NextStepProgress(Language.GetGPUFields_Step), cancellationToken);

            stepProgress.Complete();
        }



        /// <summary>
        /// Reads the model, driver and VBIOS of GPU 0 only and applies them to the whole inventory.
        /// Per-card details are then added for every GPU. _info.GPUInformation is replaced even
        /// when the detail query returns nothing.
        /// </summary>
        private async Task GetNvidiaGpuInfoAsync(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            ISshCommand command = CommandFactory.CreateCommand($@"nvidia-smi -i 0 --query-gpu=name,driver_version,vbios_version --format=csv,noheader");
            string commandResult = await Connector.ExecuteCommand(command, progress, cancellationToken);
            if (string.IsNullOrWhiteSpace(commandResult))
                return;

            // The CSV row "name, driver_version, vbios_version" maps by position to columns 0, 1
            // and 2.
            string[] gpuColumns = commandResult.Split(',');
            SshGPUInformation gpuInfo = new SshGPUInformation
            {
                Vendor = "Nvidia",
                ModelName = gpuColumns[0].Trim(),
                DriverVersion = gpuColumns[1].Trim(),
                BIOSVersion = gpuColumns[2].Trim()
            };

            await GetNvidiaGpuDetailsAsync(progress, gpuInfo, cancellationToken);
            _info.GPUInformation = gpuInfo;
        }

        /// <summary>
        /// Each output line describes one GPU, in the order of the query fields: uuid, PCI bus,
        /// total memory, maximum power limit and serial. When the query prints nothing, GPUDetails
        /// stays null and the voltage and core steps are skipped.
        /// </summary>
        private async Task GetNvidiaGpuDetailsAsync(IProgress<IProgressDetails> progress, SshGPUInformation gpuInfo, CancellationToken cancellationToken)
        {
            StepProgressHandler stepProgress = new StepProgressHandler(progress, 2, Trace);
            Trace.Debug("Collecting Nvidia GPUs information...");
            string gpus = await Connector.ExecuteCommand(
                CommandFactory.CreateCommand($@"nvidia-smi --query-gpu=uuid,pci.bus,memory.total,power.max_limit,serial --format=csv,noheader"),
                progress,
                cancellationToken
                );

            if (string.IsNullOrWhiteSpace(gpus))
                return;

            gpuInfo.GPUDetails = new List<GPUDetail>();
            foreach (string detailsLine in gpus.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] gpuColumns = detailsLine.Split(',');
                gpuInfo.GPUDetails.Add(new GPUDetail
                {
                    Id = gpuColumns[0].Trim(),
                    PCIBus = gpuColumns[1].Trim(),
                    MemoryTotalBytes = (Convert.ToInt64(gpuColumns[2].Trim().Split(' ').First())) * 1048576,
                    PowerMaximumLimitWatts = Convert.ToDouble(gpuColumns[3].Trim().Split(' ').First()),
                    SerialNumber = gpuColumns[4].Trim()
                });
            }
            // Voltage and cores are matched to GPUDetails by position, so both must run after the
            // list above has been filled in nvidia-smi order.
            await AddVoltageToNvidiaGpuInfoAsync(gpuInfo, stepProgress.NextStepProgress(Language.GetNvidiaGPUVoltage_Step),
                cancellationToken);
            await AddNvidiaCudaCoresInfoAsync(gpuInfo, stepProgress.NextStepProgress(Language.GetNvidiaGPUCudaCores_Step),
                cancellationToken);
            stepProgress.Complete();
        }
        /// <summary>
        /// Keeps the lines of the VOLTAGE report that mention "graphics", one per GPU. If that
        /// count differs from the number of details, no voltages are set, because the lines cannot
        /// be paired safely.
        /// </summary>
        private async Task AddVoltageToNvidiaGpuInfoAsync(SshGPUInformation gpuInfo,
            IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Trace.Debug("Collecting Nvidia voltages...");
            string nvidiaVoltageInformation = await Connector.ExecuteCommand(
                CommandFactory.CreateCommand($@"nvidia-smi -q -d VOLTAGE"),
                progress,
                cancellationToken
                );

            if (string.IsNullOrWhiteSpace(nvidiaVoltageInformation))
                return;

            List<string> voltages = nvidiaVoltageInformation.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Where(entry => entry.ToLowerInvariant().Contains("graphics"))
                .Select(entry => entry.Trim()).ToList();

            if (voltages.Count != gpuInfo.GPUDetails.Count)
                return;

            int i = 0;
            foreach (GPUDetail detail in gpuInfo.GPUDetails)
            {
                // "Graphics : 806.250 mV" becomes "806.250 mV" after the last colon, then 806.25
                // from the first space-separated token.
                detail.VoltageMv = Convert.ToDouble(voltages[i++].Split(':').Last().Trim().Split(' ').First());
            }
        }

        /// <summary>
        /// nvidia-settings gives one CUDA core count per line. Counts are assigned by position only
        /// when the number of lines equals the number of GPUs. Any exception from the command or
        /// the parsing is logged as a warning and does not stop the collection.
        /// </summary>
        private async Task AddNvidiaCudaCoresInfoAsync(SshGPUInformation gpuInfo,
            IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            try
            {
                Trace.Debug("Collecting Nvidia cores...");
                string nvidiaCoresInformation = await Connector.ExecuteCommand(
                    CommandFactory.CreateElevatedCommand($@"nvidia-settings -q CUDACores -t", SshCommandOptions.None),
                    progress,
                    cancellationToken
                    );

                if (string.IsNullOrWhiteSpace(nvidiaCoresInformation))
                    return;

                var cores = nvidiaCoresInformation.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(entry => entry.Trim()).ToList();

                if (cores.Count != gpuInfo.GPUDetails.Count)
                    return;

                short i = 0;
                foreach (GPUDetail detail in gpuInfo.GPUDetails)
                {
                    // A line that is not an integer leaves that GPU's Cores unchanged instead of
                    // failing the whole list.
                    if (Int32.TryParse(cores[i], out int coresValue))
                        detail.Cores = coresValue;
                    i++;
                }
            }
            catch (Exception ex)
            {
                Trace.Warn("It was not possible to obtain the number of cores for Nvidia GPUs.");
            }
        }

        /// <summary>
        /// Runs rocm-smi with JSON output and replaces _info.GPUInformation with the parsed result.
        /// When the tool prints nothing, the existing value is left as it was.
        /// </summary>
        private async Task GetAmdGpuMainInfo(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            string amdGpuResult = await Connector.ExecuteCommand(
                CommandFactory.CreateCommand($@"rocm-smi -cutPM -i -v -f -b -s --showmeminfo vram --showmemvendor --showproductname --showserial --showbus --showmemuse --showvoltage --showdriverversion --json", SshCommandOptions.None),
                progress,
                cancellationToken
            );

            if (string.IsNullOrWhiteSpace(amdGpuResult))
                return;

            _info.GPUInformation = GetAmdGpuDetails(amdGpuResult);
        }

        /// <summary>
        /// Static and free of SSH calls, so captured rocm-smi JSON can be parsed directly. Each
        /// top-level property except "system" is one card. Its values are read as a flat string
        /// dictionary and become one GPUDetail. Empty or whitespace input returns an object whose
        /// GPUDetails is null.
        /// </summary>
        public static SshGPUInformation GetAmdGpuDetails(string outputData)
        {
            SshGPUInformation gPUInformation = new SshGPUInformation();
            List<GPUDetail> gpuDetails = new List<GPUDetail>();

            if(!string.IsNullOrWhiteSpace(outputData))
            {
                var result = JObject.Parse(outputData);

                foreach (var gpuResults in result.PropertyValues())
                {
                    var gpuDictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(gpuResults.ToString());
                    // JToken.Path of a top-level property value is the property name, so "system"
                    // separates the driver section from per-card sections such as "card0".
                    if (gpuDictionary != null && !gpuResults.Path.Equals("system"))
                    {
                        // Getting Main Info
                        gpuDictionary.TryGetValue("Card vendor", out string vendor);
                        gpuDictionary.TryGetValue("Card series", out string modelName);                        

                        // Get all GPU values
                        gpuDictionary.TryGetValue("GPU ID", out string id);
                        gpuDictionary.TryGetValue("PCI Bus", out string pCIBus);
                        gpuDictionary.TryGetValue("vram Total Memory (B)", out string vramTotal);
                        gpuDictionary.TryGetValue("Max Graphics Package Power (W)", out string power);
                        gpuDictionary.TryGetValue("Voltage (mV)", out string voltage);
                        gpuDictionary.TryGetValue("Serial Number", out string serialNumber);
                        gpuDictionary.TryGetValue("VBIOS version", out string biosVersion);

                        GPUDetail gpuDetail = new GPUDetail
                        {
                            Id = id,
                            PCIBus = pCIBus,
                            MemoryTotalBytes = Convert.ToInt64(vramTotal),
                            PowerMaximumLimitWatts = Convert.ToDouble(power),
                            VoltageMv = Convert.ToDouble(voltage),
                            SerialNumber = serialNumber
                        };
                        // Vendor, model and BIOS are shared fields that each card overwrites, so
                        // with several cards the last one read wins.
                        gPUInformation.ModelName = modelName;
                        gPUInformation.BIOSVersion = biosVersion;
                        gPUInformation.Vendor = vendor;
                        gpuDetails.Add(gpuDetail);
                    }
                    if (gpuDictionary != null && gpuResults.Path.Equals("system") )
                    {
                        gpuDictionary.TryGetValue("Driver version", out string driverVersion);
                        gPUInformation.DriverVersion = driverVersion;
                    }
                }

                gPUInformation.GPUDetails = gpuDetails;
            }

            return gPUInformation;
        }

        /// <summary>
        /// Reads rocm-smi JSON once and builds one GPUPerformance for each card property, skipping
        /// "system". Returns null when the tool prints nothing.
        /// </summary>
        private async Task<List<GPUPerformance>> GetAmdGpuPerformanceInfo(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            string amdPerformanceGpuResult = await Connector.ExecuteCommand(
                CommandFactory.CreateCommand($@"rocm-smi --showmeminfo vram -t -c -P -M -i --json", SshCommandOptions.None),
                progress,
                cancellationToken
                );

            if (string.IsNullOrWhiteSpace(amdPerformanceGpuResult))
                return null;

            var result = JObject.Parse(amdPerformanceGpuResult);

            List<GPUPerformance> gpuPerformances = new List<GPUPerformance>();            
            foreach (var gpuResults in result.PropertyValues())
            {
                var gpuDictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(gpuResults.ToString());                
                if (!gpuResults.Path.Equals("system"))
                {
                    gpuDictionary.TryGetValue("vram Total Memory (B)", out string vramTotal);
                    gpuDictionary.TryGetValue("vram Total Used Memory (B)", out string vramTotalUsed);
                    gpuDictionary.TryGetValue("Temperature (Sensor edge) (C)", out string temperature);
                    gpuDictionary.TryGetValue("Temperature (Sensor mem) (C)", out string temperatureMemory);
                    gpuDictionary.TryGetValue("Max Graphics Package Power (W)", out string powerMax);
                    gpuDictionary.TryGetValue("Average Graphics Package Power (W)", out string powerAverage);
                    gpuDictionary.TryGetValue("sclk clock speed", out string sclkClockSpeed);
                    gpuDictionary.TryGetValue("mclk clock speed", out string mclkClockSpeed);
                    gpuDictionary.TryGetValue("GPU ID", out string id);

                    GPUPerformance gpuPerformance = new GPUPerformance
                    {
                        MemoryUtilization = vramTotal?.Trim() + " / " + vramTotalUsed?.Trim(),
                        Temperature = temperature,
                        MemoryTemperature = temperatureMemory,
                        PowerUtilization = powerMax?.Trim() + " / " + powerAverage?.Trim(),
                        ClockGraphicsUtilization = sclkClockSpeed,
                        ClockMemoryUtilization = mclkClockSpeed,
                        Id = id
                    };

                    gpuPerformances.Add(gpuPerformance);
                }
            }

            return gpuPerformances;
        }

        /// <summary>
        /// Uses the same two-step vendor probe as FillGpuInformation. The result is null when the
        /// chosen tool gives no output.
        /// </summary>
        private async Task<IEnumerable<GPUPerformance>> GetGpuPerformanceInformation(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            StepProgressHandler stepProgress = new StepProgressHandler(progress, 2, Trace);
            string nvidiaCardInfoResult = await Connector.ExecuteCommand(
                CommandFactory.CreateCommand($@"nvidia-smi -i 0 --query-gpu=name --format=csv,noheader", SshCommandOptions.None),
                stepProgress.NextStepProgress(Language.GetGPUProvider_step),
                cancellationToken
                );
            var gpuPerformances = (!string.IsNullOrWhiteSpace(nvidiaCardInfoResult) && nvidiaCardInfoResult.ToUpperInvariant().Contains("NVIDIA"))
                ? await GetNvidiaGpuPerformanceInfoAsync(
                    stepProgress.NextStepProgress(Language.GetGPUPerformanceFields_Step), cancellationToken)
                : await GetAmdGpuPerformanceInfo(stepProgress.NextStepProgress(Language.GetGPUPerformanceFields_Step), cancellationToken);

            stepProgress.Complete();
            return gpuPerformances;
        }


        /// <summary>
        /// Each CSV line maps by index to the query order: 0 uuid, 1 and 2 memory total and used, 3
        /// and 4 GPU and memory temperature, 5 and 6 power limit and draw, 7 to 10 max and current
        /// graphics and memory clocks.
        /// </summary>
        private async Task<IEnumerable<GPUPerformance>> GetNvidiaGpuPerformanceInfoAsync(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)

        {
            string commandResult = await Connector.ExecuteCommand(
                CommandFactory.CreateCommand($@"nvidia-smi --query-gpu=uuid,memory.total,memory.used,temperature.gpu,temperature.memory,power.max_limit,power.draw,clocks.max.graphics,clocks.current.graphics,clocks.max.memory,clocks.current.memory --format=csv,noheader"),
                progress,
                cancellationToken
                );

            if (string.IsNullOrWhiteSpace(commandResult))
                return null;

            // Each pair is written as "current / max", e.g. "1024 MiB / 15109 MiB" for used and
            // total memory.
            return commandResult.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(line => line.Split(','))
                .Select(gpuColumns => new GPUPerformance
                {
                    Id = gpuColumns[0].Trim(),
                    MemoryUtilization = gpuColumns[2].Trim() + " / " + gpuColumns[1].Trim(),
                    Temperature = gpuColumns[3].Trim(),
                    MemoryTemperature = gpuColumns[4].Trim(),
                    PowerUtilization = gpuColumns[6].Trim() + " / " + gpuColumns[5].Trim(),
                    ClockGraphicsUtilization = gpuColumns[8].Trim() + " / " + gpuColumns[7].Trim(),
                    ClockMemoryUtilization = gpuColumns[10].Trim() + " / " + gpuColumns[9].Trim()
                })
                .ToList();
        }

        /// <summary>
        /// Runs two lspci pipelines: one for the VGA controller description and one for its
        /// prefetchable memory size. The result goes into InternalGpuInformation, and a
        /// GPUInformation object is created only if none exists yet.
        /// </summary>
        private async Task GetInternalGpuInformation(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            List<SshInternalGpuInformation> gpus = new List<SshInternalGpuInformation>();
            // Cutting at the third colon-separated field drops the PCI slot and the "VGA
            // compatible controller" label and keeps only the vendor and model text. The whole
            // output becomes one Name, including several lines if several VGA devices are listed.
            string gpuResult = await Connector.ExecuteCommand(
                CommandFactory.CreateCommand($@"lspci | grep VGA | cut -d ""{':'}"" -f3", SshCommandOptions.None),
                progress,
                cancellationToken
                );

            if (string.IsNullOrWhiteSpace(gpuResult))
                return;            

            // Finds the VGA slot, lists its verbose details and keeps the text after "=" on the
            // prefetchable memory line, e.g. "256M]" from "[size=256M]".
            string internalGpuMemoryResult = await Connector.ExecuteCommand(
                CommandFactory.CreateCommand($@"cardid=$(lspci | grep VGA |cut -d "" "" -f1);lspci -v -s $cardid | grep "" prefetchable"" | cut -d ""="" -f2", SshCommandOptions.None),
                progress,
                cancellationToken
                );

            long memoryMb = 0;            
            if (!string.IsNullOrWhiteSpace(internalGpuMemoryResult))
            {
                // "256M]" parses the digits before 'M' as 256 MB. "1G]" parses the digits before
                // 'G' and multiplies by 1024, giving 1024 MB. If the parse that ran last fails,
                // the size is reset to 0.
                int indexOf = internalGpuMemoryResult.IndexOf("M");
                bool valid = false;
                if (indexOf > 0)
                    valid = Int64.TryParse(internalGpuMemoryResult.Substring(0, indexOf), out memoryMb);
                int indexOfG = internalGpuMemoryResult.IndexOf("G");
                if (indexOfG > 0)
                {
                    valid = Int64.TryParse(internalGpuMemoryResult.Substring(0, indexOfG), out memoryMb);
                    if (valid)
                        memoryMb *= 1024;
                }
                if (!valid)
                    memoryMb = 0;
            }
            else
                Trace.Warn("Unable to get memory information for Internal card");

            // FillGpuInformation assigns a new object to _info.GPUInformation, so this method has
            // to run after it, or the internal GPU list is lost.
            if (_info.GPUInformation == null)
                _info.GPUInformation = new SshGPUInformation();

            gpus.Add(new SshInternalGpuInformation() { Name = gpuResult, MemoryMb = memoryMb });
            _info.GPUInformation.InternalGpuInformation = gpus;
        }
    }
}
