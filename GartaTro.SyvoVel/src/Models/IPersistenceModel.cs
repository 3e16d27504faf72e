/*
 * Declares how collected WMI server data, inventory text and performance text are stored, read
 * back and cleared, and exposes three separate temporary file paths for discovery, inventory and
 * performance output.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Wmi.DataModel;

namespace GartaTro.SyvoVel.Models
{
    public interface IPersistenceModel
    {
        /// <summary>
        /// The optional allServersData list defaults to null, so a caller can omit it.
        /// </summary>
        Task AddServerData(WmiInformation wmiInformation, CancellationToken cancellationToken, List<WmiInformation> allServersData = null);
        Task<List<WmiInformation>> GetAllServersData(CancellationToken cancellationToken);
        Task ClearAllData(CancellationToken cancellationToken);
        Task SaveInventoryData(string inventoryDataText, CancellationToken cancellationToken);
        Task AppendPerformanceData(string performanceDataText, CancellationToken cancellationToken);
        string GetDiscoveryTemporaryFilePath();
        string GetInventoryTemporaryFilePath();
        string GetPerformanceTemporaryFilePath();
    }
}
