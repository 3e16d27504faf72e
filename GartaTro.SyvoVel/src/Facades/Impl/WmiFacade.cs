/*
 * Runs fixed WQL queries against the root/cimv2 namespace on a remote Windows host and turns the
 * results into performance objects. A connector from CreateWmiConnector is passed into every query
 * method, and each method goes through QueryWmiTarget. Processor, memory, network and disk results
 * are handed to the matching injected translator. Process, service and per-process results are
 * returned as raw JArrays for the caller to read.
 */
using GartaTro.AssetType.Wmi.Contracts;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.SyvoVel.BusinessObjects;
using GartaTro.SyvoVel.Infrastructure;
using GartaTro.SyvoVel.Translators;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Security;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.SyvoVel.Facades.Impl
{
    public class WmiFacade : IWmiFacade
    {
        /// <summary>
        /// Builds the connectors that every query method below needs; this class keeps no connector
        /// of its own.
        /// </summary>
        private readonly IWmiConnectorFactory _connectorFactory;
        private readonly INetworkInterfacePerformanceTranslator _networkInterfacePerformanceTranslator;
        private readonly IProcessorPerformanceTranslator _processorTranslator;
        private readonly IMemoryPerformanceTranslator _memoryPerformanceTranslator;
        private readonly IDiskPerformanceTranslator _diskPerformanceTranslator;

        public WmiFacade(
            IWmiConnectorFactory connectorFactory,
            INetworkInterfacePerformanceTranslator networkInterfacePerformanceTranslator,
            IProcessorPerformanceTranslator processorTranslator,
            IMemoryPerformanceTranslator memoryPerformanceTranslator,
            IDiskPerformanceTranslator diskPerformanceTranslator)
        {
            _connectorFactory = connectorFactory;
            _networkInterfacePerformanceTranslator = networkInterfacePerformanceTranslator;
            _processorTranslator = processorTranslator;
            _memoryPerformanceTranslator = memoryPerformanceTranslator;
            _diskPerformanceTranslator = diskPerformanceTranslator;
        }

        public IWmiConnector CreateWmiConnector(string targetServer, string username, SecureString password)
        {
            return _connectorFactory.CreateConnector(targetServer, username, password);
        }

        /// <summary>
        /// A thin pass-through that reorders the arguments to match the connector, which takes the
        /// progress reporter before the cancellation token.
        /// </summary>
        public async Task<JArray> QueryWmiTarget(IWmiConnector connector, string scope, string query, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport = null)
        {
            return await connector.Query(scope, query, progressReport, cancellationToken);
        }

        public async Task<List<ProcessorPerformance>> GetProcessorPerformanceList(IWmiConnector connector, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport = null)
        {
            // Excluding the '_Total' instance leaves one row per processor. The raw counter is
            // cumulative, so the timestamp and frequency columns come with it; for example,
            // timestamps 1,000,000 apart at a frequency of 10,000,000 span 0.1 seconds between two
            // samples.
            JArray queryResult = await QueryWmiTarget(connector, "root/cimv2", "SELECT PercentProcessorTime, Frequency_PerfTime, Timestamp_PerfTime FROM Win32_PerfRawData_PerfOS_Processor WHERE Name <> '_Total'", cancellationToken, progressReport);

            return _processorTranslator.Translate(queryResult);
        } 

        public async Task<MemoryPerformance> GetMemoryPerformance(IWmiConnector connector, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport = null)
        {
            JArray queryResult = await QueryWmiTarget(connector, "root/cimv2", "SELECT PagesInputPerSec, Frequency_PerfTime, Timestamp_PerfTime FROM Win32_PerfRawData_PerfOS_Memory", cancellationToken, progressReport);

            return _memoryPerformanceTranslator.Translate(queryResult);
        }

        public async Task<long> GetFreePhysicalMemory(IWmiConnector connector, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport = null)
        {
            // Primary=true limits the result to the primary operating-system instance, and the
            // reading is converted by TranslateFreePhysicalMemoryKb rather than Translate.
            JArray queryResult = await QueryWmiTarget(connector, "root/cimv2", "SELECT FreePhysicalMemory FROM Win32_OperatingSystem WHERE Primary=true", cancellationToken, progressReport);

            return _memoryPerformanceTranslator.TranslateFreePhysicalMemoryKb(queryResult);
        }

        public async Task<List<NetworkInterfacePerformance>> GetNetworkInterfacePerformanceList(IWmiConnector connector, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport = null)
        {
            // The query has no '_Total' filter, so every network interface instance the class
            // reports reaches the translator.
            JArray queryResult = await QueryWmiTarget(connector, "root/cimv2", "SELECT Name, BytesReceivedPerSec, BytesSentPerSec, Frequency_PerfTime, Timestamp_PerfTime FROM Win32_PerfRawData_Tcpip_NetworkInterface", cancellationToken, progressReport);

            return _networkInterfacePerformanceTranslator.Translate(queryResult);
        }

        public async Task<JArray> GetProcessList(IWmiConnector connector, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport = null)
        {
            return await QueryWmiTarget(connector, "root/cimv2", "SELECT ExecutablePath, KernelModeTime, Name, PageFaults, ProcessId, ReadTransferCount, UserModeTime, WriteTransferCount FROM Win32_Process", cancellationToken, progressReport);
        }

        public async Task<JArray> GetServiceList(long processId, IWmiConnector connector, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport = null)
        {
            // processId is a long, so the formatted query holds only a number; for example, 1234
            // gives "SELECT Name FROM Win32_Service WHERE ProcessId=1234", which lists the
            // services hosted by that process.
            return await QueryWmiTarget(connector, "root/cimv2", string.Format("SELECT Name FROM Win32_Service WHERE ProcessId={0}", processId), cancellationToken, progressReport);
        }

        public async Task<JArray> GetProcessPerformanceList(IWmiConnector connector, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport = null)
        {
            // This class identifies processes by IDProcess, while GetProcessList returns
            // ProcessId, so callers that combine the two results must match on those differently
            // named columns.
            return await QueryWmiTarget(connector, "root/cimv2", "SELECT IDProcess, WorkingSetPrivate FROM Win32_PerfRawData_PerfProc_Process", cancellationToken, progressReport);
        }

        public async Task<List<DiskPerformance>> GetRawDiskPerformanceList(IWmiConnector connector, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport = null)
        {
            // Raw physical-disk counters, with all columns selected and the '_Total' aggregate
            // excluded, so the translator receives one row per disk.
            JArray queryResult = await QueryWmiTarget(connector, "root/cimv2", "SELECT * FROM Win32_PerfRawData_PerfDisk_PhysicalDisk WHERE Name <> '_Total'", cancellationToken, progressReport);

            return _diskPerformanceTranslator.Translate(queryResult);
        }

        public async Task<List<DiskPerformance>> GetFormattedDiskPerformanceList(IWmiConnector connector, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport = null)
        {
            // Same shape as the raw disk query but against the formatted class, and it goes
            // through the same translator, so both methods return the same list type.
            JArray queryResult = await QueryWmiTarget(connector, "root/cimv2", "SELECT * FROM Win32_PerfFormattedData_PerfDisk_PhysicalDisk WHERE Name <> '_Total'", cancellationToken, progressReport);

            return _diskPerformanceTranslator.Translate(queryResult);
        }
    }
}
