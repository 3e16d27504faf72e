/*
 * Rebuilds the collected inventory as an Excel workbook. Generate reads the first manifest entry
 * whose name contains "inventory" and deserializes it into an AzureRoot model. GenerateToStream
 * then sets the default stylesheet, adds a Details sheet and the twelve data sheets from
 * AddExcelTabs, and writes the workbook to the stream. Progress moves from 10 after setup to 90
 * after the last sheet. Cancellation is checked before each data sheet and throws
 * OperationCanceledException, and once it is thrown nothing is written to the stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Azure.Models.Excel.DataSources;
using GartaTro.Azure.Common.Excel.DataSources;
using GartaTro.Azure.Common.Excel.Helpers;
using GartaTro.Azure.Common.Excel.Models;
using GartaTro.Azure.Common.Models;
using GartaTro.Cloud.Azure.Collector.Utilities.Progress;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.ExcelGeneration;
using GartaTro.ExcelGeneration.Generators;
using Newtonsoft.Json.Linq;
using LoadBalancer = GartaTro.Azure.Common.Excel.Models.LoadBalancer;
using StorageAccount = GartaTro.Azure.Common.Excel.Models.StorageAccount;

namespace GartaTro.AssetType.Azure
{
    /// <summary>
    /// Generates the excel file
    /// </summary>
    public class ExcelGenerator : IExcelGenerator
    {
        /// <summary>
        /// Source of the JSON inventory; it is only read, in GetJsonFromManifest.
        /// </summary>
        private readonly IManifestConsumable _manifest;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="manifest">The manifest that contains the collection file</param>
        public ExcelGenerator(IManifestConsumable manifest)
        {
            _manifest = manifest;
        }

        /// <summary>
        /// Generxates the excel file
        /// </summary>
        /// <param name="stream">The file stream to write the file to</param>
        /// <param name="progress">Progress reporting</param>
        /// <param name="cancellationToken">For cancelling</param>
        public async Task Generate(FileStream stream, IProgress<double> progress, CancellationToken cancellationToken)
        {
            // ConfigureAwait(false) means the rest of Generate, including the synchronous workbook
            // build, need not return to the caller's context.
            var json = await GetJsonFromManifest(cancellationToken).ConfigureAwait(false);

            // When there is no inventory entry this is an empty JObject, which gives an AzureRoot
            // whose properties keep their defaults.
            var azureModel = json.ToObject<AzureRoot>();

            GenerateToStream(azureModel, stream, progress, cancellationToken);

        }

        private async Task<JToken> GetJsonFromManifest(CancellationToken cancellationToken)
        {
            // Matching by substring finds a name such as inventory.json; if several names contain
            // it, the first in manifest order is used.
            var entry = _manifest.Entries.FirstOrDefault(x => x.Name.Contains("inventory"));

            if (entry == null)
            {
                // Returning an empty object instead of null keeps the ToObject call in Generate
                // from failing when no inventory exists.
                return new JObject();
            }

            return await entry.GetContentAsJsonAsync(cancellationToken).ConfigureAwait(false);
        }

        private void GenerateToStream(AzureRoot azureModel, FileStream stream, IProgress<double> progress, CancellationToken cancellationToken)
        {
            var excel = new ExcelDocumentGenerator();

            var defaultStylesheetGenerator = new DefaultStylesheetGenerator();
            excel.SetStyleSheetGenerator(defaultStylesheetGenerator);

            // The Details sheet is registered before any data sheet and its rows do not depend on
            // the inventory.
            var detailsSheetGenerator = new ExcelDetailsSheetGenerator("Details", new DetailsDataSource().GetRows());
            excel.AddSheetGenerator(detailsSheetGenerator);

            // The 10 percent covers the stylesheet and Details setup; AddExcelTabs then covers 10
            // to 90.
            progress.Report(10);

            AddExcelTabs(excel, azureModel, progress, cancellationToken);

            progress.Report(90);

            // The workbook is written after the 90 report, so progress never reaches 100 within
            // this class.
            excel.Generate(stream, false);
        }

        private void AddExcelTabs(ExcelDocumentGenerator excelGenerator, AzureRoot azureModel, IProgress<double> progress, CancellationToken cancellationToken)
        {
            // Must match the number of sheets added below, or the final report will not land on
            // 90.
            var totalSteps = 12;
            // Each tab adds 80/12 ≈ 6.67 percent on top of the 10 for setup; the tab reports go 16.67, 23.33 … 90.
            var progressPerReport = 80.0 / totalSteps;

            // Each block checks cancellation first, so a cancel stops before the next sheet's rows
            // are built rather than partway through one.
            cancellationToken.ThrowIfCancellationRequested();
            // The collection status sheet needs an AzureRegionManager in addition to the model,
            // while the other data sources take only the model.
            IList<CollectionStatus> collectionStatusRows = new CollectionStatusDataSource(new AzureRegionManager()).GetRows(azureModel);
            ExcelGenerationHelper.AddSheet(excelGenerator, collectionStatusRows);
            progress.Report(10 + progressPerReport * 1);

            cancellationToken.ThrowIfCancellationRequested();
            // Each data source maps the AzureRoot model to a list of row objects, and AddSheet
            // adds one sheet per list, in the order called here.
            IList<AzureVm> azureVmRows = new AzureVmDataSource().GetRows(azureModel);
            ExcelGenerationHelper.AddSheet(excelGenerator, azureVmRows);
            progress.Report(10 + progressPerReport * 2);

            cancellationToken.ThrowIfCancellationRequested();
            IList<ScaleSetVm> scaleSetVmRows = new ScaleSetVmDataSource().GetRows(azureModel);
            ExcelGenerationHelper.AddSheet(excelGenerator, scaleSetVmRows);
            progress.Report(10 + progressPerReport * 3);

            cancellationToken.ThrowIfCancellationRequested();
            IList<ScaleSet> scaleSetRows = new ScaleSetDataSource().GetRows(azureModel);
            ExcelGenerationHelper.AddSheet(excelGenerator, scaleSetRows);
            progress.Report(10 + progressPerReport * 4);

            cancellationToken.ThrowIfCancellationRequested();
            IList<Disk> diskRows = new DiskDataSource().GetRows(azureModel);
            ExcelGenerationHelper.AddSheet(excelGenerator, diskRows);
            progress.Report(10 + progressPerReport * 5);

            cancellationToken.ThrowIfCancellationRequested();
            // Disks appear twice: every disk in the previous sheet, and here only the rows
            // UnattachedDiskDataSource selects.
            IList<UnattachedDisk> unattachedDiskRows = new UnattachedDiskDataSource().GetRows(azureModel);
            ExcelGenerationHelper.AddSheet(excelGenerator, unattachedDiskRows);
            progress.Report(10 + progressPerReport * 6);

            cancellationToken.ThrowIfCancellationRequested();
            IList<NetworkInterfaceRow> networkInterfaceRows = new NetworkInterfaceDataSource().GetRows(azureModel);
            ExcelGenerationHelper.AddSheet(excelGenerator, networkInterfaceRows);
            progress.Report(10 + progressPerReport * 7);

            cancellationToken.ThrowIfCancellationRequested();
            IList<LoadBalancer> loadBalancerRows = new LoadBalancersDataSource().GetRows(azureModel);
            ExcelGenerationHelper.AddSheet(excelGenerator, loadBalancerRows);
            progress.Report(10 + progressPerReport * 8);

            cancellationToken.ThrowIfCancellationRequested();
            IList<StorageAccount> storageAccountRows = new StorageAccountDataSource().GetRows(azureModel);
            ExcelGenerationHelper.AddSheet(excelGenerator, storageAccountRows);
            progress.Report(10 + progressPerReport * 9);

            cancellationToken.ThrowIfCancellationRequested();
            // The three SQL sheets come last: databases, then elastic pools, then managed
            // instances, each built from its own data source.
            IList<SqlDatabase> sqlDatabaseRows = new SqlDatabaseDataSource().GetRows(azureModel);
            ExcelGenerationHelper.AddSheet(excelGenerator, sqlDatabaseRows);
            progress.Report(10 + progressPerReport * 10);

            cancellationToken.ThrowIfCancellationRequested();
            IList<SqlElasticPool> sqlElasticPoolRows = new SqlElasticPoolDataSource().GetRows(azureModel);
            ExcelGenerationHelper.AddSheet(excelGenerator, sqlElasticPoolRows);
            progress.Report(10 + progressPerReport * 11);

            cancellationToken.ThrowIfCancellationRequested();
            IList<SqlManagedInstance> sqlManagedInstanceRows = new SqlManagedInstanceDataSource().GetRows(azureModel);
            ExcelGenerationHelper.AddSheet(excelGenerator, sqlManagedInstanceRows);
            // Uses totalSteps so the last report is exactly 90.0.
            progress.Report(10 + progressPerReport * totalSteps);
        }
    }
}
