/*
 * Collects CPU and memory figures from the remote host by running commands through the Connector.
 * GetSystemInformationProxy reads CPU data first, then checks whether the xl command exists. If it
 * does, the Xen path takes over with the CPU model and vendor; otherwise memory comes from
 * /proc/meminfo.
 */
namespace GartaTro.AssetType.Ssh
{
    using GartaTro.AssetType.Ssh.DataModel;
    using GartaTro.AssetType.Ssh.Resources;
    using GartaTro.Collector.Common.Interfaces;
    using GartaTro.Collector.Common.Progress;
    using GartaTro.Collector.Next.AssetType;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Ssh command collector
    /// </summary>
    public partial class SshAdaptor : AssetAdaptorBase
    {
        async Task<(SshMemoryInfo, SshCpuInfo)> GetSystemInformationProxy(IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // Progress is split into three steps, and the Xen branch receives the handler itself
            // so it can advance the remaining steps.
            var stepProgress = new StepProgressHandler(progress, 3, this.Trace);

            var cpu = await this.GetCpuInformation(stepProgress.NextStepProgress(Language.GetCpuInfo_Step), cancellationToken);
            if (await this.IsCommandInstalled("xl", cancellationToken))
            {
                return await this.GetXenCpuInformation(stepProgress, cpu.ModelName, cpu.Vendor, cancellationToken);
            }

            return (await this.GetMemoryInformation(stepProgress.NextStepProgress(Language.GetMemoryInfo_Step), cancellationToken), cpu);
        }

        private async Task<SshMemoryInfo> GetMemoryInformation(IProgress<IProgressDetails>? progress, CancellationToken cancellationToken)
        {
            var memInfoText = await this.Connector.ExecuteCommand("cat /proc/meminfo", progress, cancellationToken, SshExecOptions.None, 30);
            // Each line splits at the colon, so "MemTotal:   16384 kB" gives the key MemTotal and
            // the trimmed value "16384 kB".
            var meminfoLines = memInfoText?.Split('\n').Select(x => x.Split(':')).ToDictionary(s => s[0], s => s[1].Trim());
            // When no output comes back, the dictionary is empty and both totals come out as 0.
            if (meminfoLines is null)
            {
                meminfoLines = new Dictionary<string, string>();
            }

            meminfoLines.TryGetValue("MemTotal", out var memTotalText);
            meminfoLines.TryGetValue("MemFree", out var memFreeText);
            // Values are read in kB and scaled to bytes, so "16384 kB" becomes 16384 * 1024 =
            // 16777216, and a missing or blank entry gives 0.
            ulong memTotal = (ulong)(string.IsNullOrWhiteSpace(memTotalText) ? 0 : Convert.ToUInt64(memTotalText.Replace(" kB", ""))) * 1024;
            ulong memFree = (ulong)(string.IsNullOrWhiteSpace(memFreeText) ? 0 : Convert.ToUInt64(memFreeText.Replace(" kB", ""))) * 1024;

            return new SshMemoryInfo
            {
                TotalMemory = memTotal,
                FreeMemory = memFree,
            };
        }
    }
}
