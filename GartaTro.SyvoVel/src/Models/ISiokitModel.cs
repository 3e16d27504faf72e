/*
 * Declares the inventory and performance pipeline. It fetches a PLog for a WMI target matched to a
 * domain Server, renders inventory and performance entries as text, and computes machine, device
 * and network adapter entries from two performance frames. It also writes a report for a run
 * session and time window to a destination file.
 */
using GartaTro.AssetType.Wmi.DataModel;
using GartaTro.SyvoVel.BusinessObjects;
using GartaTro.SyvoVel.DataContracts.Siokit;
using GartaTro.SyvoVel.DataContracts.Siokit.BaseClasses;
using GartaTro.SyvoVel.DomainObjects;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.SyvoVel.Models
{
    public interface ISiokitModel
    {
        Task<PLog> GetTargetInventoryData(WmiInformation wmiInformation, DomainObjects.Server matchingServer, CancellationToken cancellationToken);
        string GetInventoryDataText(PLog inventoryData);
        string GetPerformanceDataText(List<BaseEntry> performanceData);
        /// <summary>
        /// Each Calculate method receives both the previous and the new frame together with a
        /// machine id.
        /// </summary>
        MacEntry CalculateMachineEntry(int machineId, PerformanceDataFrame previousFrame, PerformanceDataFrame newFrame);
        IEnumerable<Entry> CalculateEntries(int machineId, List<Device> devices, PerformanceDataFrame previousFrame, PerformanceDataFrame newFrame);
        IEnumerable<NetEntry> CalculateNetworkAdapterEntries(int machineId, List<NetworkInterface> networkInterfacesNetworkInterfaceList, PerformanceDataFrame previousFrame, PerformanceDataFrame newFrame);
        Task BuildReport(string collectorRunSessionId, string destinationFilePath, DateTime startTime, DateTime endTime, CancellationToken cancellationToken);
    }
}
