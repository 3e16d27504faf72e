/*
 * Gathers Linux inventory by sending shell commands through Connector and parsing their text
 * output into fields of _info. The running-process pass reads the page size first, lists the
 * numeric /proc entries, then reads stat, io and statm for those pids in batches and keeps only
 * the top consumers, each with a CPU share. Other methods store the kernel name, release, machine
 * and version, firmware identity from elevated dmidecode, package lists from dpkg-query or rpm,
 * and memory and CPU data. Command presence and file existence are cached in _installedCommands
 * and _existingFiles, so each key reaches the host once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Exceptions;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Ssh.Client;
using GartaTro.Ssh.Client.Exceptions;
using GartaTro.AssetType.Ssh.ConnectorWrappers;
using GartaTro.AssetType.Ssh.DataModel;
using GartaTro.AssetType.Ssh.DataModel.DataModels;
using GartaTro.AssetType.Ssh.Resources;

namespace GartaTro.AssetType.Ssh
{
    public partial class SshAdaptor : AssetAdaptorBase
    {
        #region Running processes

        private async Task FillRunningProcesses(
            IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            var runningProcesses = new List<SshRunningProcess>();
            // The page size is fetched before any process is read because statm reports memory in
            // pages, and every memory value below is multiplied by it.
            var pageSize = await GetPageSize(progress, cancellationToken);

            // The shell case filter skips empty names and any name holding a non-digit, so only
            // the numeric /proc entries, the process ids, are echoed, one per line.
            var getProcessCommand = CommandFactory.CreateCommand("for f in $(ls /proc); do case $f in ''|*[!0-9]*) ;; *) echo $f; esac; done", SshCommandOptions.None);
            var result = await Connector.ExecuteCommand(getProcessCommand, progress, cancellationToken);

            if (string.IsNullOrWhiteSpace(result))
            {
                return;
            }

            var pids = result.Split(new[] { '\n' });
            // Pids are sent 500 at a time to keep each remote command line bounded; 1234 pids give
            // chunks at 0, 500 and 1000 holding 500, 500 and 234 ids.
            for (var i = 0; i < pids.Length; i += 500)
            {
                var chunkOfPids = pids.Skip(i).Take(500);
                var chunkOfPidsString = string.Join(" ", chunkOfPids);

                // The following starts a new bash shell so we can have multiple commands executed in one shell instance, i.e.,
                // run the same command for each process id and then each of those commands can have multiople commands themselves.
                var getProcDetailsCommand = CommandFactory.CreateCommand($"for p in {chunkOfPidsString}; do if [ -r /proc/$p/stat ]; then echo PROCSTAT; cat /proc/$p/stat; fi; if [ -r /proc/$p/io ]; then echo PROCIO; cat /proc/$p/io; fi; if [ -r /proc/$p/statm ]; then echo PROCSTATM; cat /proc/$p/statm; fi; echo DONE; done", SshCommandOptions.None);

                result = await Connector.ExecuteCommand(getProcDetailsCommand, progress, cancellationToken);

                if (string.IsNullOrWhiteSpace(result))
                {
                    // An empty reply for a chunk is skipped, and the remaining chunks are still
                    // processed.
                    continue;
                }

                // The `DONE` index is only here to split values per process
                // Each process will have it's own output, so the last output from the command is a DONE instead of an error
                var processes = result.Split(new[] { "DONE\n" }, StringSplitOptions.RemoveEmptyEntries);

                foreach (var process in processes)
                {
                    // Each block lists a marker line such as PROCSTAT, PROCIO or PROCSTATM
                    // followed by that file's content, so a marker's index locates the data after
                    // it.
                    var processDetails = process.Split('\n');

                    // Defaults stay zero when a file was unreadable or failed to parse, and the
                    // process is still added with those zeros.
                    uint pid = 0;
                    string name = string.Empty;

                    ulong pageFaults = 0;
                    ulong userTime = 0;
                    ulong cpuTime = 0;

                    ulong readBytes = 0;
                    ulong writeBytes = 0;

                    ulong memory = 0;

                    try
                    {
                        // Parse /proc/[pid]/stat - https://man7.org/linux/man-pages/man5/proc.5.html
                        var procStatIndex = Array.IndexOf(processDetails, "PROCSTAT");
                        if (procStatIndex > -1)
                        {
                            // The out parameter named kernelTime lands in cpuTime here, and
                            // CpuTime later adds userTime to it, giving total ticks spent in user
                            // and kernel mode.
                            TryParseProcStatLine(processDetails[procStatIndex + 1], out pid, out name, out pageFaults, out userTime, out cpuTime);
                        }
                        else
                        {
                            Trace.Warn($"Unexpected format of /proc/{pid}/stat (PROCSTAT): {process}");
                        }

                        // Parse /proc/[pid]/io - https://man7.org/linux/man-pages/man5/proc.5.html

                        var procIoIndex = Array.IndexOf(processDetails, "PROCIO");
                        if (procIoIndex > -1)
                        {
                            var keyRead = "read_bytes:";
                            var keyWrite = "write_bytes:";

                            var readValueAsString = ParseStringValue(processDetails, keyRead);
                            if (string.IsNullOrWhiteSpace(readValueAsString) || !ulong.TryParse(readValueAsString, out readBytes))
                            {
                                Trace.Warn($"Unexpected format of /proc/{pid}/stat: {process}");
                            }

                            var writeValueAsString = ParseStringValue(processDetails, keyWrite);
                            if (string.IsNullOrWhiteSpace(writeValueAsString) || !ulong.TryParse(writeValueAsString, out writeBytes))
                            {
                                Trace.Warn($"Unexpected format of /proc/{pid}/stat: {process}");
                            }
                        }
                        else
                        {
                            Trace.Warn($"Unexpected format of /proc/{pid}/stat (PROCIO): {process}");
                        }

                        // Parse /proc/[pid]/statm - https://man7.org/linux/man-pages/man5/proc.5.html

                        var procStatmIndex = Array.IndexOf(processDetails, "PROCSTATM");
                        if (procStatmIndex > -1)
                        {
                            var detailsList = processDetails[procStatmIndex + 1];

                            // The second statm field is the resident set in pages; for "2500 1200
                            // 300 ..." with 4096-byte pages, memory becomes 1200 * 4096 =
                            // 4,915,200 bytes. A failed parse leaves the page count at zero, so
                            // memory is zero.
                            if (!ulong.TryParse(detailsList.Split(' ')[1], out var totalAssignedMemoryPages))
                            {
                                Trace.Warn($"Unexpected format of /proc/{pid}/stat: {process}");
                            }

                            memory = totalAssignedMemoryPages * pageSize;
                        }
                        else
                        {
                            Trace.Warn($"Unexpected format of /proc/{pid}/stat (PROCSTATM): {process}");
                        }

                        // Save data
                        runningProcesses.Add(new SshRunningProcess
                        {
                            CpuTime = cpuTime + userTime,
                            Name = name,
                            Id = pid,
                            PageFaults = (uint)pageFaults,
                            ReadBytes = readBytes,
                            WriteBytes = writeBytes,
                            Memory = memory
                        });
                    }
                    catch (Exception ex)
                    {
                        // Any exception thrown while parsing one process, including an index past
                        // the end of its fields, is logged here and only that process is skipped.
                        Trace.Error("Error on FillRunningProcesses. Proc stat: {stat}", ex);
                    }
                }
            }

            _info.RunningProcesses = OrderProcesses(runningProcesses);
        }

        /// <summary>
        /// Sets every out value to zero or empty first, so a caller gets defaults for any field
        /// that does not parse, and logs each failed step without stopping.
        /// </summary>
        private void TryParseProcStatLine(string statLine, out uint pid, out string processName,
            out ulong majorPageFaults, out ulong userTime, out ulong kernelTime)
        {
            pid = 0;

            processName = string.Empty;
            majorPageFaults = 0;
            userTime = 0;
            kernelTime = 0;

            // The command name is taken from between the parentheses rather than by splitting the
            // whole line, because names may contain spaces that would shift every later field. The
            // lazy match ends at the first ')' followed by whitespace and a capital state letter.
            // Matching is capped at 500 ms, and a timeout throws to the caller's catch.
            var regex = new System.Text.RegularExpressions.Regex(@"^\s*(\d+)\s+\((.*?)\)\s+([A-Z])\s+(.*)$",
                System.Text.RegularExpressions.RegexOptions.None, TimeSpan.FromMilliseconds(500));
            var match = regex.Match(statLine);
            if (!match.Success)
            {
                Trace.Warn("Unexpected format of /proc/[pid]/stat: " + statLine);
            }

            if (!uint.TryParse(match.Groups[1].Value, out pid))
            {
                Trace.Warn("Unexpected format of /proc/[pid]/stat: " + statLine);
            }
            processName = match.Groups[2].Value;

            // Group 4 starts at the fourth stat field (ppid), so index 8 is field 12 (majflt),
            // index 10 is field 14 (utime) and index 11 is field 15 (stime), all counted in clock
            // ticks.
            var statLineParts = match.Groups[4].Value.Split(' ');
            if (statLineParts.Length < 13)
            {
                Trace.Warn("Unexpected format of /proc/[pid]/stat: " + statLine);
            }
            if (!ulong.TryParse(statLineParts[8], out majorPageFaults))
            {
                Trace.Warn("Unexpected format of /proc/[pid]/stat: " + statLine);
            }
            if (!ulong.TryParse(statLineParts[10], out userTime))
            {
                Trace.Warn("Unexpected format of /proc/[pid]/stat: " + statLine);
            }
            if (!ulong.TryParse(statLineParts[11], out kernelTime))
            {
                Trace.Warn("Unexpected format of /proc/[pid]/stat: " + statLine);
            }
        }

        /// <summary>
        /// Returns null rather than an empty sequence when no process was collected, and
        /// FillRunningProcesses stores that null.
        /// </summary>
        private static IEnumerable<SshRunningProcess> OrderProcesses(List<SshRunningProcess> runningProcesses)
        {
            if (!runningProcesses.Any())
            {
                return null;
            }

            var result = new List<SshRunningProcess>();
            // Takes the top five by CPU ticks, resident memory, bytes read and bytes written, so
            // at most 20 entries are kept before duplicates are removed.
            result.AddRange(runningProcesses.OrderByDescending(x => x.CpuTime).Take(5).ToList());
            result.AddRange(runningProcesses.OrderByDescending(x => x.Memory).Take(5).ToList());
            result.AddRange(runningProcesses.OrderByDescending(x => x.ReadBytes).Take(5).ToList());
            result.AddRange(runningProcesses.OrderByDescending(x => x.WriteBytes).Take(5).ToList());

            // The total covers every collected process, not only the reported ones, so the
            // reported shares can add up to less than 100.
            var total = runningProcesses.Sum(x => (double)x.CpuTime);

            // Union drops repeats under the type's default equality, so a process in several
            // top-five lists is reported once.
            var processesToReport = result.Union(result).Union(result).Union(result).ToArray();

            foreach (var process in processesToReport)
            {
                // With total 10000 ticks, a process with 2599 ticks gets 259900 / 10000 = 25.99,
                // and the int cast truncates it to 25.
                process.CpuPercentage = (int) ((process.CpuTime * 100) / total);
            }

            return processesToReport;
        }
        #endregion

        #region Memory and CPU information

        private async Task<uint> GetPageSize(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // Get memory page size (default for linux system is 4kb = 4096 bytes)
            var pageSizeCommand = CommandFactory.CreateCommand("getconf PAGESIZE", SshCommandOptions.None);
            var pageSizeAsString = await Connector.ExecuteCommand(pageSizeCommand, progress, cancellationToken);
            // uint.TryParse accepts surrounding whitespace, so a trailing newline still parses;
            // any other output falls back to 4096.
            if (!uint.TryParse(pageSizeAsString, out var pageSize))
            {
                pageSize = 4096;
            }

            return pageSize;
        }

        #endregion

        #region OperatingSystem

        private async Task FillOperatingSystem(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            _info.OperatingSystem =
                await Connector.ExecuteCommand(
                    CommandFactory.CreateCommand("uname -s"), progress, cancellationToken);

            // Contains is case-sensitive, and the thrown SshConnectionException leaves this
            // method, so non-Linux targets get no OperatingSystem check result beyond the raw
            // uname value already stored.
            if (string.IsNullOrWhiteSpace(_info.OperatingSystem) || !_info.OperatingSystem.Contains("Linux"))
            {
                throw new SshConnectionException(SshConnectionError.InvalidTarget, string.Format(Language.InvalidTarget_Error, _config.Host), null);
            }
        }
        #endregion

        #region MemoryAndCpuInformation

        private async Task FillMemoryAndCpuInformation(IProgress<IProgressDetails> progressHandler, CancellationToken cancellationToken)
        {
            var (memory, cpu) = await GetMemoryCpuInformation(progressHandler, cancellationToken);

            _info.MemoryInfo = memory;
            _info.CpuInfo = cpu;
        }
        #endregion

        #region System information

        private async Task FillSystemInformation(IProgress<IProgressDetails> progressHandler, CancellationToken cancellationToken)
        {
            // Two steps are reserved, but the second is only advanced when the fallback command
            // runs.
            var progress = new StepProgressHandler(progressHandler, 2, Trace);

            //Try getting System Information using dmidecode. 
            var dmidecodeResult = await Connector.ExecuteCommand(
                    CommandFactory.CreateElevatedCommand("dmidecode -t 1", SshCommandOptions.None), progress.NextStepProgress(Language.GetSystemInfo_Step), cancellationToken);

            //dmidecodeResult will be null if dmidecode did not exist (or did not succeed).
            //Try getting System Information with "dmidecode" command
            if (dmidecodeResult == null)
            {
                // The full dmidecode dump covers every table type, so its output goes through
                // ExtractSystemInfoFromDmiResult before the key lookups below.
                dmidecodeResult = ExtractSystemInfoFromDmiResult(
                    await Connector.ExecuteCommand(
                        CommandFactory.CreateElevatedCommand("dmidecode", SshCommandOptions.None), progress.NextStepProgress(Language.GetSystemInfo_Step), cancellationToken));
            }

            // All six fields are read from the same text, whichever command produced it.
            _info.Manufacturer = ExtractKeyValue(dmidecodeResult, "Manufacturer");
            _info.ProductName = ExtractKeyValue(dmidecodeResult, "Product Name");
            _info.SerialNumber = ExtractKeyValue(dmidecodeResult, "Serial Number");
            _info.Uuid = ExtractKeyValue(dmidecodeResult, "UUID");
            _info.Family = ExtractKeyValue(dmidecodeResult, "Family");
            _info.SkuNumber = ExtractKeyValue(dmidecodeResult, "SKU Number");
        }
        #endregion

        #region Installed Apps

        private async Task FillInstalledApps(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // Get list of installed applications
            var installedAppsAsCsv = string.Empty;

            // dpkg-query is tried before rpm, so a host with both reports only Debian packages;
            // both commands print one "name:version" line per package.
            if (await IsCommandInstalled("dpkg-query", cancellationToken))
            {
                installedAppsAsCsv =
                    await Connector.ExecuteCommand(
                        CommandFactory.CreateCommand("dpkg-query -W -f='${Package}:${Version}\n'"),
                        progress, cancellationToken);
            }
            else if (await IsCommandInstalled("rpm", cancellationToken))
            {
                installedAppsAsCsv =
                    await Connector.ExecuteCommand(
                        CommandFactory.CreateCommand("rpm -qa --queryformat '%{NAME}:%{VERSION}\n'"),
                        progress, cancellationToken);
            }
            else
            {
                Trace.Warn("Command to get list of installed applications is not installed");
                return;
            }

            // Only lines splitting into exactly two parts are kept: "bash:5.1-6" gives name bash
            // and version 5.1-6, while a version with an epoch such as "libc6:1:2.31" has three
            // parts and is dropped.
            var installedApps = installedAppsAsCsv.Split(new[] { '\n' })
                .Select(installedApp => installedApp.Split(':'))
                .Where(properties => properties.Length == 2)
                .Select(properties => new SshInstalledApp
                {
                    Name = properties.First().Trim(),
                    Version = properties.Last().Trim()
                })
                .ToList();

            // An empty list is stored as null, matching how OrderProcesses reports no processes.
            _info.InstalledApps = installedApps.Any() ? installedApps : null;
        }

        private async Task<bool> IsCommandInstalled(string command, CancellationToken cancellationToken)
        {
            // Answers come from _installedCommands after the first lookup, so each command name
            // reaches the host once.
            if (_installedCommands.TryGetValue(command, out var installed))
            {
                return installed;
            }

            var getCommandCommand = CommandFactory.CreateCommand($"which {command}", SshCommandOptions.None | SshCommandOptions.None);
            // "which" prints a path only when the command is found, so any non-blank output counts
            // as installed; no progress is reported for this probe.
            installed = !string.IsNullOrWhiteSpace(await Connector.ExecuteCommand(getCommandCommand, null, cancellationToken));
            Trace.Debug($"IsCommandInstalled('{command}') : {installed}");

            _installedCommands.Add(command, installed);
            return installed;
        }
        #endregion Installed Apps

        #region File system
        /// <summary>
        /// Results are cached in _existingFiles per exact path string, so later changes on the host
        /// are not seen within the same instance.
        /// </summary>
        private async Task<bool> DoesFileExist(string filepath, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            if (_existingFiles.TryGetValue(filepath, out var exists))
            {
                return exists;
            }

            var testFileExistenceCommand = CommandFactory.CreateCommand($"[ -e {QuoteShellArgument(filepath)} ] && echo \"true\" || echo \"false\"",
                SshCommandOptions.None | SshCommandOptions.None);
            // Only output exactly equal to "true" counts as existing; any other output, including
            // none, is cached as false.
            exists = "true" == await Connector.ExecuteCommand(testFileExistenceCommand, progress, cancellationToken);
            Trace.Debug($"DoesFileExist('{filepath}') : {exists}");

            _existingFiles[filepath] = exists;

            return exists;
        }

        private async Task<string> GetFileContent(string filepath, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // The existence check runs with CancellationToken.None, so the caller's token cannot
            // cancel it, only the cat that follows.
            if (!await DoesFileExist(filepath, progress, CancellationToken.None))
            {
                // A missing file gives null rather than an empty string, which lets callers tell
                // an absent file from an empty one.
                return null;
            }

            var getFileContentCommand = CommandFactory.CreateCommand($"cat {QuoteShellArgument(filepath)}", SshCommandOptions.None);
            return await Connector.ExecuteCommand(getFileContentCommand, progress, cancellationToken);
        }

        #endregion File system

        #region Kernel information
        private async Task FillKernelInformation(IProgress<IProgressDetails> progressHandler, CancellationToken cancellationToken)
        {
            // Three steps match the three commands below, and Complete is called once all of them
            // have run.
            var progress = new StepProgressHandler(progressHandler, 3, Trace);

            _info.KernelVersion = await Connector.ExecuteCommand(
                    CommandFactory.CreateCommand("uname -r"), progress.NextStepProgress(Language.GetKernelVersion_Step), cancellationToken);

            _info.KernelPlatform = await Connector.ExecuteCommand(
                    CommandFactory.CreateCommand("uname -m"), progress.NextStepProgress(Language.GetKernelPlatform_Step), cancellationToken);

            // A faulted read of /proc/version becomes null instead of throwing, whereas failures
            // in the two uname calls above propagate.
            _info.KernelInfo = await Connector.ExecuteCommand(
                    CommandFactory.CreateCommand("cat /proc/version"), progress.NextStepProgress(Language.GetKernelInfo_Step), cancellationToken).ContinueWith(task => !task.IsFaulted ? task.Result : null, cancellationToken);

            progress.Complete();
        }
        #endregion
    }
}
