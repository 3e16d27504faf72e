/*
 * Builds an Excel workbook from prepared row sets and writes it to a file path through an injected
 * document generator. The generator is given a default stylesheet first, then one sheet generator
 * per data set, and only after that is Generate called with the output stream. The Details sheet
 * and the server, GPU, server-disk and application tables are always registered. The hypervisor,
 * cluster-disk and virtual-machine tables are registered only when they have rows.
 */
using GartaTro.ExcelGeneration;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;
using GartaTro.SyvoVel.DataContracts.InventoryReport;
using System.Collections.Generic;
using System.Linq;

namespace GartaTro.SyvoVel.Facades.Impl
{
    public class ExcelGenerationFacade : IExcelGenerationFacade
    {
        /// <summary>
        /// Collects the stylesheet and the sheet generators registered in GenerateExcel, then
        /// writes the workbook when Generate is called; it is supplied from outside rather than
        /// created here.
        /// </summary>
        private readonly IExcelDocumentGenerator _excelDocumentGenerator;

        public ExcelGenerationFacade(IExcelDocumentGenerator excelDocumentGenerator)
        {
            _excelDocumentGenerator = excelDocumentGenerator;
        }

        /// <summary>
        /// Each data source becomes its own table sheet styled "TableStyleMedium2", registered in
        /// the order below; detailsSheetRows feeds the fixed "Details" sheet instead.
        /// </summary>
        public void GenerateExcel(
            string filepath,
            List<ExcelDetailsRow> detailsSheetRows,
            ExcelGeneration.DataSources.GenericDataSource<ServerRow> serversDataSource,
            ExcelGeneration.DataSources.GenericDataSource<GpuRow> gpuDataSource,
            ExcelGeneration.DataSources.GenericDataSource<HypervisorRow> hypervisorDataSource,
            ExcelGeneration.DataSources.GenericDataSource<ServerDiskRow> serverDisksDataSource,
            ExcelGeneration.DataSources.GenericDataSource<ClusterDiskRow> clusterDisksDataSource,
            ExcelGeneration.DataSources.GenericDataSource<VirtualMachineRow> virtualMachinesDataSource,
            ExcelGeneration.DataSources.GenericDataSource<ApplicationRow> applicationsDataSource)
        {
            // Define the Excel Stylesheet for the document
            _excelDocumentGenerator.SetStyleSheetGenerator(
                new DefaultStylesheetGenerator()
            );

            // Add our sheet generators, which will add the corresponding worksheets and write data for each of the sheets
            // they have data for.
            _excelDocumentGenerator.AddSheetGenerator(
                new ExcelDetailsSheetGenerator("Details", detailsSheetRows)
            );

            // Unlike the conditional sheets further down, the servers, GPU, server-disk and
            // applications tables are added without a row check, so they are registered even when
            // their source has no rows.
            _excelDocumentGenerator.AddSheetGenerator(
                new ExcelTableSheetGenerator(serversDataSource, tableStyle: "TableStyleMedium2")
            );

            _excelDocumentGenerator.AddSheetGenerator(
                new ExcelTableSheetGenerator(gpuDataSource, tableStyle: "TableStyleMedium2")
            );

            // Null-conditional access makes a null source or a null row set yield a null count,
            // and a lifted null > 0 is false, so the sheet is skipped; for example, zero
            // hypervisor rows means no hypervisor table is added at all.
            if (hypervisorDataSource?.GetRows()?.Count() > 0)
            {
                _excelDocumentGenerator.AddSheetGenerator(
                    new ExcelTableSheetGenerator(hypervisorDataSource, tableStyle: "TableStyleMedium2")
                );
            }

            _excelDocumentGenerator.AddSheetGenerator(
                new ExcelTableSheetGenerator(serverDisksDataSource, tableStyle: "TableStyleMedium2")
            );

            if (clusterDisksDataSource?.GetRows()?.Count() > 0)
            {
                _excelDocumentGenerator.AddSheetGenerator(
                    new ExcelTableSheetGenerator(clusterDisksDataSource, tableStyle: "TableStyleMedium2")
                );
            }

            if (virtualMachinesDataSource?.GetRows()?.Count() > 0)
            {
                _excelDocumentGenerator.AddSheetGenerator(
                    new ExcelTableSheetGenerator(virtualMachinesDataSource, tableStyle: "TableStyleMedium2")
                );
            }

            _excelDocumentGenerator.AddSheetGenerator(
                new ExcelTableSheetGenerator(applicationsDataSource, tableStyle: "TableStyleMedium2")
            );

            // FileMode.Create truncates any existing file at filepath, so a previous workbook
            // there is replaced rather than appended to.
            using (var fileStream = new System.IO.FileStream(filepath, System.IO.FileMode.Create))
            {
                // Generation runs only after every generator is registered; the stream is disposed
                // when the using block ends, whether Generate succeeds or throws.
                _excelDocumentGenerator.Generate(fileStream);
            }
        }
    }
}
