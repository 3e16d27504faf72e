/*
 * Collects running processes over WMI and returns the few that rank highest by disk reads, disk
 * writes, private working set memory or CPU time. The public GetProcesses loads the inventory from
 * the process list, then the private overload joins it with performance data and keeps only
 * processes that have a positive private working set. The top five in each ranking are merged and
 * given a CPU share relative to all non-idle processes. Each svchost entry also gets its hosted
 * service names through a further WMI query per process. Process objects are updated in place
 * rather than copied.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Wmi.Contracts;
using GartaTro.SyvoVel.BusinessObjects;
using GartaTro.SyvoVel.Facades;
using Newtonsoft.Json.Linq;

namespace GartaTro.SyvoVel.Models.Impl
{
    public class ProcessModel : IProcessModel
    {
        private readonly IWmiFacade _wmiFacade;

        public ProcessModel(IWmiFacade wmiFacade)
        {
            _wmiFacade = wmiFacade;
        }

        public async Task<List<Process>> GetProcesses(IWmiConnector wmiConnector, CancellationToken cancellationToken)
        {
            var processesInventory = await GetProcessesInventory(wmiConnector, cancellationToken);
            return await GetProcesses(processesInventory, wmiConnector, cancellationToken);
        }

        private async Task<List<Process>> GetProcesses(List<Process> processesInventory, IWmiConnector wmiConnector, CancellationToken cancellationToken)
        {
            var workingSetPrivateList = await GetProcessWorkingSetPrivateList(wmiConnector, cancellationToken);

            // The idle process is excluded both from the result and from the CPU total, so
            // percentages reflect work actually done.
            var processes = processesInventory.Where(process => !process.Name.Equals("System Idle Process", System.StringComparison.OrdinalIgnoreCase)).ToList();

            // The total covers every non-idle process, including those dropped later for lacking a
            // working set entry, so the returned percentages can sum to less than 100.
            var totalCpuTime = processes.Sum(process => GetCpuTime(process.KernelModeTime, process.UserModeTime));

            var processesWithWorkingSet = new List<Process>();

            foreach (var processWorkingSetPrivate in workingSetPrivateList)
            {
                // A process with no performance entry, or whose entry reports zero or less, never
                // enters the ranking; a process ID listed twice would be added twice, which the
                // Distinct below collapses.
                var matchingProcess = processes.FirstOrDefault(process => process.ProcessId == processWorkingSetPrivate.ProcessId && processWorkingSetPrivate.WorkingSetPrivate > 0);
                if (matchingProcess != null)
                {
                    matchingProcess.MemoryUsedBytes = processWorkingSetPrivate.WorkingSetPrivate;
                    processesWithWorkingSet.Add(matchingProcess);
                }
            }


            // Up to twenty entries are gathered here: five per ranking, fewer when there are fewer
            // than five processes.
            var topFiveList = new List<Process>();

            topFiveList.AddRange(processesWithWorkingSet.OrderByDescending(process => process.DiskReadBytes).Skip(0).Take(5));
            topFiveList.AddRange(processesWithWorkingSet.OrderByDescending(process => process.DiskWriteBytes).Skip(0).Take(5));
            topFiveList.AddRange(processesWithWorkingSet.OrderByDescending(process => process.MemoryUsedBytes).Skip(0).Take(5));
            topFiveList.AddRange(processesWithWorkingSet.OrderByDescending(process => GetCpuTime(process.KernelModeTime, process.UserModeTime)).Skip(0).Take(5));

            // A process that ranks high on several measures appears only once.
            topFiveList = topFiveList.Distinct().ToList();

            // Guards the division below; when the total is zero, no percentages are set and no
            // svchost names are appended.
            if (totalCpuTime != 0)
            {
                foreach (var process in topFiveList)
                {
                    var cpuTime = process.KernelModeTime + process.UserModeTime;
                    // Integer division truncates: a process with 333 of 1000 total time units
                    // gives 33300 / 1000 = 33 percent.
                    process.CpuUsagePercentage = System.Convert.ToInt32((cpuTime * 100) / totalCpuTime);

                    // svchost processes are labelled with the services they host
                    if (process.Name.StartsWith("svchost", System.StringComparison.OrdinalIgnoreCase))
                    {
                        // Queries run one after another, one per svchost process in the list.
                        var serviceName = await GetServiceName(process.ProcessId, wmiConnector, cancellationToken);
                        // When no services are found, the name ends with a single trailing space.
                        process.Name += $" {serviceName}";
                    }
                }
            }


            return topFiveList;
        }

        /// <summary>
        /// Reads only the process ID and private working set from each performance object; a
        /// missing property leaves its field at 0, so such entries fail the positive-size test
        /// above.
        /// </summary>
        private async Task<List<ProcessWorkingSetPrivate>> GetProcessWorkingSetPrivateList(IWmiConnector wmiConnector, CancellationToken cancellationToken)
        {
            var jArray = await _wmiFacade.GetProcessPerformanceList(wmiConnector, cancellationToken);
            var processWorkingSetPrivateList = new List<ProcessWorkingSetPrivate>();
            foreach (var jObject in jArray.Children<JObject>())
            {
                var processPerformance = new ProcessWorkingSetPrivate();
                foreach (var jProperty in jObject.Properties())
                {
                    switch (jProperty.Name)
                    {
                        case "IDProcess":
                            processPerformance.ProcessId = jProperty.Value.Value<long>();
                            break;
                        case "WorkingSetPrivate":
                            processPerformance.WorkingSetPrivate = jProperty.Value.Value<long>();
                            break;
                    }
                }

                processWorkingSetPrivateList.Add(processPerformance);
            }
            return processWorkingSetPrivateList;
        }

        /// <summary>
        /// Joins the Name of each returned service with spaces and trims the result: services "A"
        /// and "B" give "A B", and no services give an empty string.
        /// </summary>
        private async Task<string> GetServiceName(long processId, IWmiConnector wmiConnector, CancellationToken cancellationToken)
        {
            var serviceObjects = await _wmiFacade.GetServiceList(processId, wmiConnector, cancellationToken);
            var serviceName = string.Empty;

            foreach (var jObject in serviceObjects.Children<JObject>())
            {
                foreach (var jProperty in jObject.Properties())
                {
                    if (jProperty.Name == "Name")
                    {
                        serviceName += string.Concat(jProperty.Value.Value<string>(), " ");
                    }
                }
            }
            return serviceName.Trim();
        }

        /// <summary>
        /// Maps WMI property names onto Process fields, for example ReadTransferCount to
        /// DiskReadBytes and WriteTransferCount to DiskWriteBytes; other properties are ignored and
        /// absent ones keep their defaults.
        /// </summary>
        private async Task<List<Process>> GetProcessesInventory(IWmiConnector wmiConnector, CancellationToken cancellationToken)
        {
            var processObjects = await _wmiFacade.GetProcessList(wmiConnector, cancellationToken);
            var processes = new List<Process>();
            foreach (var jObject in processObjects.Children<JObject>())
            {
                var process = new Process();
                foreach (var jProperty in jObject.Properties())
                {
                    switch (jProperty.Name)
                    {
                        case "ProcessId":
                            process.ProcessId = jProperty.Value.Value<long>();
                            break;
                        case "ExecutablePath":
                            process.ExecutablePath = jProperty.Value.Value<string>();
                            break;
                        case "Name":
                            process.Name = jProperty.Value.Value<string>();
                            break;
                        case "KernelModeTime":
                            process.KernelModeTime = jProperty.Value.Value<long>();
                            break;
                        case "PageFaults":
                            process.PageFaults = jProperty.Value.Value<long>();
                            break;
                        case "ReadTransferCount":
                            process.DiskReadBytes = jProperty.Value.Value<long>();
                            break;
                        case "WriteTransferCount":
                            process.DiskWriteBytes = jProperty.Value.Value<long>();
                            break;
                        case "UserModeTime":
                            process.UserModeTime = jProperty.Value.Value<long>();
                            break;
                    }
                }

                processes.Add(process);
            }
            return processes;
        }

        /// <summary>
        /// The same sum serves for both the CPU total and the CPU ranking, so both use identical
        /// units.
        /// </summary>
        private static long GetCpuTime(long kernelModeTime, long userModeTime)
        {
            return kernelModeTime + userModeTime;
        }
    }
}
