/*
 * Gets disks from WmiInformation. GetAllDisks is synchronous, while GetAllValidDisks also uses a
 * WMI connector and is async. GetFilteredDisks narrows allDisks with a lookup list of the separate
 * DomainObjects.Disk type. The two performance reads go through the connector.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Wmi.Contracts;
using GartaTro.AssetType.Wmi.DataModel;
using GartaTro.SyvoVel.BusinessObjects;
using Newtonsoft.Json.Linq;

namespace GartaTro.SyvoVel.Models
{
    public interface IDiskModel
    {
        Task<List<Disk>> GetAllValidDisks(WmiInformation wmiInformation, IWmiConnector wmiConnector, CancellationToken cancellationToken);
        IEnumerable<Disk> GetAllDisks(WmiInformation wmiInformation);
        List<Disk> GetFilteredDisks(List<DomainObjects.Disk> disksLookupSource, List<Disk> allDisks);
        Task<List<DiskPerformance>> GetRawDiskPerformanceList(IWmiConnector wmiConnector, CancellationToken cancellationToken);
        Task<List<DiskPerformance>> GetFormattedDiskPerformanceList(IWmiConnector wmiConnector, CancellationToken cancellationToken);
    }
}
