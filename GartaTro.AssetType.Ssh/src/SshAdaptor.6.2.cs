/*
 * Collects configuration and GPU performance data from a Linux target over SSH by running shell
 * commands through Connector and writing the parsed results into the shared _info object. The
 * public GatherAsync methods run a query and hand its result to the manifest consumer as a JSON or
 * text entry. The parameterless QueryAsync runs a fixed sequence of nine collection steps, each
 * given its own slice of a step progress handler. The performance QueryAsync either takes one GPU
 * sample or samples repeatedly until a deadline. The private helpers cache command availability
 * and file readability per instance, and they single-quote file paths before placing them in shell
 * command lines.
 */
using GartaTro.AssetType.Ssh.Configuration;
using GartaTro.AssetType.Ssh.Constants;
using GartaTro.AssetType.Ssh.Contracts;
using GartaTro.AssetType.Ssh.DataModel;
using GartaTro.AssetType.Ssh.DataModel.DataModels;
using GartaTro.AssetType.Ssh.DataModel.GPU;
using GartaTro.AssetType.Ssh.Exceptions;
using GartaTro.AssetType.Ssh.Metamodel;
using GartaTro.AssetType.Ssh.Models;
using GartaTro.AssetType.Ssh.Resources;
using GartaTro.Collector.Common.Attributes;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Exceptions;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Interfaces.Configuration;
using GartaTro.Collector.Next.Manifest;
using Newtonsoft.Json.Linq;
using Renci.SshNet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;

namespace GartaTro.AssetType.Ssh
{
    public partial class SshAdaptor : AssetAdaptorBase
    {
        #region Public Methods
        /// <summary>
        /// Gathers the target configuration
        /// </summary>
        /// <param name="consumer">The manifest consumer object that will be used to save gathered information</param>
        /// <param name="progress">Providing details about percentage, step and message of the task</param>
        /// <param name="cancellationToken">Supporting cancelation of the task</param>
        /// <returns>A task containing gather task operation</returns>
        public override async Task GatherAsync(IManifestConsumer consumer, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            Trace.Debug("Collecting Configuration...");

            var info = await QueryAsync<SshInformation>(progress, cancellationToken);

            // The whole query result is serialized with JObject.FromObject and stored as a single
            // entry named TargetInfo.json.
            await consumer.Add(await MakeManifestEntry<TempFile>("TargetInfo.json", JObject.FromObject(info)), cancellationToken);

            Trace.Debug("Configuration Collected successfully.");
        }

        /// <summary>
        /// Gather a specified command information
        /// </summary>
        /// <param name="command">The command to be executed and to gather its information</param>
        /// <param name="consumer">The manifest consumer object that will be used to save gathered information</param>
        /// <param name="progress">Providing details about percentage, step and message of the task</param>
        /// <param name="cancellationToken">Supporting cancelation of the task</param>
        /// <returns>A task containing gather task operation</returns>
        /// <exception cref="ArgumentException">If the command is null or white space</exception>
        /// <exception cref="ArgumentNullException">If the command is null</exception>
        /// <exception cref="SshAuthenticationException">If Connector failed to authenticate</exception>
        public async Task GatherAsync(SshCommandWrapper command, IManifestConsumer consumer, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // Whitespace-only commands are rejected here, while the QueryAsync overload below only
            // rejects null, so this method is stricter about its input.
            Enforce.NotNull(command, nameof(command));
            Enforce.NotNullOrWhitespace(command.Command, nameof(command.Command));

            Trace.Debug($"Executing command {command.Command}...");

            var result = await QueryAsync<string>(command, progress, cancellationToken);

            // Null or empty output produces no manifest entry, only a warning. Whitespace-only
            // output is still written, because this check uses IsNullOrEmpty.
            if (!string.IsNullOrEmpty(result))
            {
                // The entry name comes from the wrapper's Name. A blank Name gives "response.txt",
                // and a Name of "cpu" gives "cpu.txt".
                await consumer.Add(await MakeManifestEntry<TempFile>(
                    string.IsNullOrWhiteSpace(command.Name) ? "response.txt" : command.Name + ".txt",
                    result), cancellationToken);
            }
            else
            {
                Trace.Warn($"Command {command.Command} didn't return any response. Ignoring.");
            }

            Trace.Debug("Command executed successfully.");
        }

        /// <summary>
        /// An asynchronous method that runs the command at the given argument
        /// </summary>
        /// <param name="command">The command to be executed</param>
        /// <param name="progressReport">The progress reporting details object</param>
        /// <param name="cancellationToken">The cancellation token object</param>
        /// <returns>A Task containing string result of query operation</returns>
        /// /// <exception cref="ArgumentNullException">If the command is null.</exception>
        /// <exception cref="SshAuthenticationException">If Connector failed to authenticate.</exception>
        public Task<string> QueryAsync(SshCommandWrapper command, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            Enforce.NotNull(command, nameof(command));
            Enforce.NotNull(command.Command, nameof(command.Command));

            // The wrapper's flags are combined into one options value. If both IsOptional and
            // IsSudo are set, Connector receives Optional | Sudo together with the wrapper's
            // timeout.
            var execOptions = SshExecOptions.None;

            if (command.IsOptional)
            {
                execOptions |= SshExecOptions.Optional;
            }

            if (command.IsSudo)
            {
                execOptions |= SshExecOptions.Sudo;
            }

            return Connector.ExecuteCommand(command.Command, progressReport, cancellationToken, execOptions, command.CommandTimeoutSecs);
        }

        /// <summary>
        /// An asynchronous method that returns the result of gathered information on the target configuration
        /// </summary>
        /// <param name="progressReport">The progress reporting details object</param>
        /// <param name="cancellationToken">The cancellation token object</param>
        /// <returns>A Task containing target information of query operation</returns>
        /// <exception cref="SshAuthenticationException">If Connector failed to authenticate.</exception>
        public async Task<SshInformation> QueryAsync(IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            // This count must equal the number of NextStepProgress or NextStep calls below, which
            // is nine. Skipped steps still call NextStep, so the percentages reported by later
            // steps stay aligned.
            int stepCount = 9;

            var queryProgress = new StepProgressHandler(progressReport, stepCount, Trace);

            await FillGpuInformation(queryProgress.NextStepProgress(), cancellationToken);

            // Kubernetes data is collected when either the configuration flag or the named session
            // feature is enabled.
            if (_config.IncludeKubernetes || Session.Feature.IsEnabled("01_23_43073_RAPIDDISCOVERY_KUBERNETES"))
            {
                await FillKubernetesInformation(queryProgress.NextStepProgress(), cancellationToken);
            }
            else
            {
                queryProgress.NextStep();
            }

            if (_config.IncludeInstalledApps)
            {
                await FillInstalledApps(queryProgress.NextStepProgress(), cancellationToken);
            }
            else
            {
                queryProgress.NextStep();
            }

            // Network information and the Oracle process count are assigned here from return
            // values, while the other steps write into _info themselves.
            _info.NetworkInformation = await GatherNetworkInformationAsync(queryProgress.NextStepProgress(Resources.Language.GatherNetworkInformationAsync_Step), cancellationToken);
            _info.OracleProcessesCount = await GetOracleProcessesCount(queryProgress.NextStepProgress(), cancellationToken);

            await FillRunningProcesses(queryProgress.NextStepProgress(), cancellationToken);

            await FillVirtualMachines(queryProgress.NextStepProgress(), cancellationToken);

            await GetInternalGpuInformation(queryProgress.NextStepProgress(), cancellationToken);

            await FindDevices(queryProgress.NextStepProgress(), cancellationToken);

            // The method returns the same _info object that the Fill methods write into. Any field
            // not set by these nine steps keeps whatever value was put there earlier.
            queryProgress.Complete();
            return _info;
        }

        /// <summary>
        /// An asynchronous method that returns the result of gathered information on Gpu performance data
        /// </summary>
        /// <param name="options">The options of querying performance throughput and utilization</param>
        /// <param name="progressReport">The progress reporting details object</param>
        /// <param name="cancellationToken">The cancellation token object</param>
        /// <returns>A Task containing performance data of query operation</returns>
        /// <exception cref="SshAuthenticationException">If Connector failed to authenticate.</exception>
        /// <exception cref="SshGpuPerformanceException">If gathering Gpu information failed more than maximum unsuccessful attempts.</exception>
        /// <exception cref="SshGpuPerformanceException">If collection frequency is greater than collection duration.</exception>
        public async Task<IEnumerable<GPUPerformanceHistory>> QueryAsync(SshPerformanceOptions options, IProgress<IProgressDetails> progressReport, CancellationToken cancellationToken)
        {
            Trace.Debug("Collecting GPU performance data...");

            // The check applies only when a duration is given. For example, a Frequency of 10s
            // with a Duration of 5s throws, while a zero Duration skips the check entirely.
            if (options.Duration != TimeSpan.Zero && options.Frequency > options.Duration)
            {
                throw new SshGpuPerformanceException("The frequency time cannot be greater than the duration of performance data collection");
            }

            List<GPUPerformanceHistory> history = new List<GPUPerformanceHistory>();

            // If duration was equal to 0, Frequency will be ignored and one time sample only will be collected.

            if (options.Duration == TimeSpan.Zero)
            {
                // With a zero duration, one sample is taken. A null sample yields an empty list
                // rather than null.
                var performanceInformation = await GetGpuPerformanceInformation(progressReport, cancellationToken);

                if (performanceInformation != null)
                {
                    history.Add(new GPUPerformanceHistory()
                    {
                        PerformanceHistory = performanceInformation,
                        TimeStamp = DateTime.Now
                    });
                }
                return history;
            }

            // The deadline is fixed once, so the total sampling window does not stretch when
            // individual samples are slow.
            var dueTime = DateTime.Now.Add(options.Duration);

            // The step count is the remaining time divided by the frequency, rounded down. For
            // example, a 65s duration with a 20s frequency gives floor(3.25) = 3 steps.
            var stepCount = (int)Math.Floor((dueTime.Subtract(DateTime.Now)).TotalSeconds / options.Frequency.TotalSeconds);
            var unsuccessfulAttempts = 0;
            var stepProgressHandler = new StepProgressHandler(progressReport, stepCount, Trace);

            var watch = new Stopwatch();

            while (DateTime.Now < dueTime)
            {
                // Cancellation is checked at the start of every iteration, in addition to inside
                // the sample call.
                cancellationToken.ThrowIfCancellationRequested();
                try
                {
                    // Adjust gathering performance information by the time it takes gathering information
                    watch.Restart();

                    var performanceInformation = await GetGpuPerformanceInformation(stepProgressHandler.NextStepProgress(), cancellationToken);

                    watch.Stop();

                    if (performanceInformation != null)
                    {
                        history.Add(new GPUPerformanceHistory()
                        {
                            PerformanceHistory = performanceInformation,
                            TimeStamp = DateTime.Now
                        });
                    }

                    // Resetting after a success means only consecutive failures count toward the
                    // limit.
                    unsuccessfulAttempts = 0;
                }
                catch (OperationCanceledException)
                {
                    // Cancellation and authentication failures end sampling at once and are never
                    // counted as unsuccessful attempts.
                    Trace.Error(Language.OperationCanceledException);
                    throw;
                }
                catch (SshAuthenticationException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    // With a MaxUnsuccessfulAttempts of 2, the counter goes 0 to 1 on the first
                    // failure and 1 to 2 on the second. The third consecutive failure finds 2 >=
                    // 2, so it throws with a count of 2 in the message.
                    if (unsuccessfulAttempts >= options.MaxUnsuccessfulAttempts)
                    {
                        var message = string.Format(Language.UnsuccessfulAttemptsException, unsuccessfulAttempts);
                        Trace.Error(message);
                        throw new SshGpuPerformanceException(message, e);
                    }

                    Trace.Warn(Language.CollectPerformanceException);
                    unsuccessfulAttempts++;
                }

                // The wait is Frequency minus the time the sample took. A 10s frequency and a 3s
                // sample gives a 7s wait, and a 12s sample gives a negative value that the next
                // line clamps to zero.
                var sleepTime = options.Frequency - TimeSpan.FromMilliseconds(watch.ElapsedMilliseconds);

                await Task.Delay(sleepTime < TimeSpan.Zero ? TimeSpan.Zero : sleepTime);
            }

            stepProgressHandler.Complete();
            return history;
        }

        #endregion Public Methods

        #region Private Methods

        private async Task FillKernelInformation(IProgress<IProgressDetails> progressHandler, CancellationToken cancellationToken)
        {
            // There are three progress steps, one for each of the three commands below.
            var progress = new StepProgressHandler(progressHandler, 3, Trace);

            _info.KernelVersion = await Connector.ExecuteCommand("uname -r", progress.NextStepProgress(Resources.Language.GetKernelVersion_Step), cancellationToken);
            _info.KernelPlatform = await Connector.ExecuteCommand("uname -m", progress.NextStepProgress(Resources.Language.GetKernelPlatform_Step), cancellationToken);
            // A failure reading /proc/version is turned into a null KernelInfo. Failures of the
            // two uname commands are not caught and propagate to the caller.
            _info.KernelInfo = await Connector.ExecuteCommand("cat /proc/version", progress.NextStepProgress(Resources.Language.GetKernelInfo_Step), cancellationToken).ContinueWith((s) => s.IsFaulted ? null : s.Result);

            progress.Complete();
        }

        private async Task<uint> GetPageSize(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // The command is optional. Missing or non-numeric output falls back to a 4096-byte
            // page size.
            if (!uint.TryParse(await Connector.ExecuteCommand("getconf PAGESIZE", progress, cancellationToken, SshExecOptions.Optional), out var pageSize))
            {
                pageSize = 4096u;
            }
            return pageSize;
        }

        private static IEnumerable<SshRunningProcess> OrderProcesses(List<SshRunningProcess> runningProcesses)
        {
            // An empty process list yields null rather than an empty sequence.
            if (!runningProcesses.Any()) return null;
            // The top five processes are taken by each of four metrics: CPU time, memory, disk
            // read and disk write. Union then drops repeats, so the result holds at most 20
            // processes.
            List<SshRunningProcess> byCpu = runningProcesses.OrderByDescending(p => p.CpuTime).Take(5).ToList();
            List<SshRunningProcess> byMem = runningProcesses.OrderByDescending(p => p.MemoryBytes).Take(5).ToList();
            List<SshRunningProcess> byDiskRead = runningProcesses.OrderByDescending(p => p.DiskReadBytes).Take(5).ToList();
            List<SshRunningProcess> byDiskWrite = runningProcesses.OrderByDescending(p => p.DiskWriteBytes).Take(5).ToList();
            // The total is taken over all processes, not only the top ones, so each percentage is
            // a share of whole-system CPU time.
            var totalCpu = runningProcesses.Sum(p => (double)p.CpuTime);

            var topProcs = byCpu.Union(byMem).Union(byDiskRead).Union(byDiskWrite).ToArray();

            foreach (var item in topProcs)
            {
                // The share is truncated to an int. For example, a process with CpuTime 50 out of
                // a total of 200 gets 25.
                item.CpuPercentage = (int)(item.CpuTime * 100 / totalCpu);
            }

            return topProcs;
        }

        private async Task FillOperatingSystem(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // The target must report Linux from uname -s. Empty output or any other kernel name
            // aborts collection with an InvalidTarget connection error.
            _info.OperatingSystem = await Connector.ExecuteCommand("uname -s", progress, cancellationToken);
            if (
                string.IsNullOrWhiteSpace(_info.OperatingSystem) ||
                !_info.OperatingSystem.Contains("Linux"))
            {
                throw new SshConnectionException(
                    SshConnectionError.InvalidTarget,
                    Language.InvalidTarget_Error);
            }
        }

        private async Task FillMemoryAndCpuInformation(IProgress<IProgressDetails> progressHandler, CancellationToken cancellationToken)
        {
            var (mem, cpu) = await GetMemoryAndCpuInformation(progressHandler, cancellationToken);

            _info.MemoryInfo = mem;
            _info.CpuInfo = cpu;
        }

        private async Task FillSystemInformation(IProgress<IProgressDetails> progressHandler, CancellationToken cancellationToken)
        {
            // There are two progress steps, but the second is used only when the fallback command
            // below runs.
            var stepProgressHandler = new StepProgressHandler(progressHandler, 2, Trace);
            string dmidecode = await Connector.ExecuteSudoCommand("dmidecode -t 1", stepProgressHandler.NextStepProgress(Resources.Language.GetSystemInfo_Step), cancellationToken, SshExecOptions.Optional);

            // If the type-1 query gives null, the full dmidecode output is fetched and its system
            // section is extracted. Both commands are optional sudo calls.
            if (dmidecode == null)
            {
                dmidecode = ExtractSystemInfoFromDmiResult(await Connector.ExecuteSudoCommand("dmidecode", stepProgressHandler.NextStepProgress(Resources.Language.GetSystemInfo_Step), cancellationToken, SshExecOptions.Optional));
            }

            // Every field below is looked up by its label in the same dmidecode text.
            _info.Manufacturer = ExtractKeyVaue(dmidecode, "Manufacturer");
            _info.ProductName = ExtractKeyVaue(dmidecode, "Product Name");
            _info.SerialNumber = ExtractKeyVaue(dmidecode, "Serial Number");
            _info.Uuid = ExtractKeyVaue(dmidecode, "UUID");
            _info.Family = ExtractKeyVaue(dmidecode, "Family");
            _info.SkuNumber = ExtractKeyVaue(dmidecode, "SKU Number");
        }

        private async Task FillInstalledApps(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            string installedApps;

            // dpkg-query is tried before rpm. Both are formatted to print one "name:version" pair
            // per line so that the same parser below handles either.
            if (await IsCommandInstalled("dpkg-query", cancellationToken))
                installedApps = await Connector.ExecuteCommand("dpkg-query -W -f='${Package}:${Version}\n'", progress, cancellationToken);

            else if (await IsCommandInstalled("rpm", cancellationToken))
                installedApps = await Connector.ExecuteCommand("rpm -qa --queryformat '%{NAME}:%{VERSION}\n'", progress, cancellationToken);

            else
            {
                Trace.Warn("Command to get list of installed applications is not installed");
                return;
            }

            // Only lines that split into exactly two parts on ':' are kept. For example,
            // "bash:5.1-6" becomes Name bash and Version 5.1-6, while a line such as "pkg:1:2.3"
            // has three parts and is dropped.
            var apps = installedApps.Split('\n')
                                    .Select((string installedApp) => installedApp.Split(':'))
                                    .Where((string[] properties) => properties.Length == 2)
                                    .Select((string[] properties) => new SshInstalledApp
                                    {
                                        Name = properties.First().Trim(),
                                        Version = properties.Last().Trim()
                                    }).ToList();

            // An empty result is stored as null rather than an empty list.
            _info.InstalledApps = apps.Any() ? apps : null;
        }

        private async Task<bool> IsCommandInstalled(string command, CancellationToken cancellationToken)
        {
            // Results are cached per adaptor instance in _installedCommands, so each command name
            // is probed on the target at most once while cached.
            if (_installedCommands.TryGetValue(command, out var installed))
                return installed;

            // A command counts as installed when `which` prints anything. The call runs quietly as
            // optional, with no progress reporting.
            installed = !String.IsNullOrWhiteSpace(
                await Connector.ExecuteCommand($"which {command}", null, cancellationToken, SshExecOptions.Optional | SshExecOptions.Quiet)
                );

            Trace.Debug($"IsCommandInstalled('{command}') : {installed}");

            _installedCommands.Add(command, installed);
            return installed;
        }

        private async Task<bool> DoesFileExist(string filepath, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            if (_existingFiles.TryGetValue(filepath, out var exists))
                return exists;

            // The `[ -r ]` test checks that the file is readable, not merely present. Only an
            // exact "true" reply counts as existing.
            exists = "true" == await Connector.ExecuteCommand($"[ -r {QuoteShellArgument(filepath)} ] && echo \"true\" || echo \"false\"", progress, cancellationToken, SshExecOptions.Optional | SshExecOptions.Quiet);

            Trace.Debug($"DoesFileExist('{filepath}') : {exists}");

            // The indexer overwrites an existing entry instead of throwing on a duplicate key.
            _existingFiles[filepath] = exists;
            return exists;
        }

        private async Task<string> GetFileContent(string filepath, IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // The readability check ignores the caller's token, so cancellation affects only the
            // cat command. An unreadable or missing file returns null.
            if (!await DoesFileExist(filepath, progress, CancellationToken.None))
                return null;

            return await Connector.ExecuteCommand($"cat {QuoteShellArgument(filepath)}", progress, cancellationToken, SshExecOptions.Optional);
        }

        private static string QuoteShellArgument(string value)
        {
            // The value is wrapped in single quotes, and each embedded quote becomes '\'' so the
            // shell sees it literally. For example, a'b becomes 'a'\''b', and null becomes ''.
            return "'" + (value ?? string.Empty).Replace("'", "'\\''") + "'";
        }

        #endregion Private Methods
    }
}
