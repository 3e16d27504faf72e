/*
 * WMI queries and performance reads through an IWmiConnector. CreateWmiConnector builds the
 * connector from a target, username and SecureString password. Every other member takes that
 * connector, a CancellationToken and an optional progress reporter. QueryWmiTarget runs a query
 * within a scope and returns the rows as a JArray. The other members return either typed
 * performance objects or JArray lists of processes and services.
 */
using System;
using System.Security;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Wmi.Contracts;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.SyvoVel.BusinessObjects;
using Newtonsoft.Json.Linq;

namespace GartaTro.SyvoVel.Facades
{
    public interface IWmiFacade
    {
        IWmiConnector CreateWmiConnector(string targetServer, string username, SecureString password);
        Task<JArray> QueryWmiTarget(IWmiConnector connector, string scope, string query, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport = null);
        Task<List<ProcessorPerformance>> GetProcessorPerformanceList(IWmiConnector connector, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport = null);
        Task<MemoryPerformance> GetMemoryPerformance(IWmiConnector connector, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport = null);
        /// <summary>
        /// Returns one long, while GetMemoryPerformance returns a full MemoryPerformance object.
        /// </summary>
        Task<long> GetFreePhysicalMemory(IWmiConnector connector, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport = null);
        Task<List<NetworkInterfacePerformance>> GetNetworkInterfacePerformanceList(IWmiConnector connector, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport = null);
        /// <summary>
        /// The raw and formatted disk reads are separate calls, but both return DiskPerformance
        /// lists.
        /// </summary>
        Task<List<DiskPerformance>> GetRawDiskPerformanceList(IWmiConnector connector, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport = null);
        Task<List<DiskPerformance>> GetFormattedDiskPerformanceList(IWmiConnector connector, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport = null);
        Task<JArray> GetProcessList(IWmiConnector connector, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport = null);
        /// <summary>
        /// Only this member takes a process identifier, as a long, in addition to the connector.
        /// </summary>
        Task<JArray> GetServiceList(long processId, IWmiConnector connector, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport = null);
        Task<JArray> GetProcessPerformanceList(IWmiConnector connector, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport = null);
    }
}
