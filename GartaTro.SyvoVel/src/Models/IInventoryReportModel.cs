/*
 * Builds the inventory report. CreateReportAsync writes the report for the given servers to a
 * path. The other members produce its parts: the details rows from a project owner, and one data
 * source per sheet from the targets' WmiInformation lists. The GPU source is the only sheet source
 * built without a cancellation token.
 */
using GartaTro.AssetType.Wmi.DataModel;
using GartaTro.ExcelGeneration.DataSources;
using GartaTro.ExcelGeneration.Models;
using GartaTro.SyvoVel.DataContracts.InventoryReport;
using GartaTro.SyvoVel.DomainObjects;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.SyvoVel.Models
{
    public interface IInventoryReportModel
    {
        Task CreateReportAsync(string reportPath, string projectOwner, List<Server> serversForReport, CancellationToken cancellationToken);
        List<ExcelDetailsRow> CreateDetailsSheetRows(string projectOwner);
        GenericDataSource<ApplicationRow> CreateApplicationsSheetDataSource(List<WmiInformation> wmiInformationList, CancellationToken cancellation);
        /// <summary>
        /// The server and server disk sheets also need serversForReport besides the WMI data.
        /// </summary>
        GenericDataSource<ServerDiskRow> CreateServerDisksSheetDataSource(List<WmiInformation> wmiInformationList, List<Server> serversForReport, CancellationToken cancellationToken);
        GenericDataSource<ServerRow> CreateServersSheetDataSource(List<WmiInformation> wmiInformationList, List<Server> serversForReport, CancellationToken cancellationToken);
        GenericDataSource<GpuRow> CreateGpuSheetDataSource(List<WmiInformation> wmiInformationList);
        GenericDataSource<VirtualMachineRow> CreateVirtualMachinesDataSource(List<WmiInformation> targetsWmiData, CancellationToken cancellationToken);
        GenericDataSource<ClusterDiskRow> CreateClusterDisksDataSource(List<WmiInformation> targetsWmiData, CancellationToken cancellationToken);
    }
}
