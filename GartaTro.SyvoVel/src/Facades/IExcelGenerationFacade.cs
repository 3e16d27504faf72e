/*
 * Writes an Excel workbook to filepath from the details sheet rows and seven typed data sources:
 * servers, GPUs, hypervisors, server disks, cluster disks, virtual machines and applications.
 */
using System.Collections.Generic;
using GartaTro.ExcelGeneration.DataSources;
using GartaTro.ExcelGeneration.Models;
using GartaTro.SyvoVel.DataContracts.InventoryReport;

namespace GartaTro.SyvoVel.Facades
{
    public interface IExcelGenerationFacade
    {
        /// <summary>
        /// IInventoryReportModel builds rows and sources of the same types for every argument
        /// except the hypervisor source.
        /// </summary>
        void GenerateExcel(
            string filepath,
            List<ExcelDetailsRow> detailsSheetRows,
            GenericDataSource<ServerRow> serversDataSource,
            GenericDataSource<GpuRow> gpuDataSource,
            GenericDataSource<HypervisorRow> hypervisorDataSource,
            GenericDataSource<ServerDiskRow> serverDisksDataSource,
            GenericDataSource<ClusterDiskRow> clusterDisksDataSource,
            GenericDataSource<VirtualMachineRow> virtualMachinesDataSource,
            GenericDataSource<ApplicationRow> applicationsDataSource);
    }
}
