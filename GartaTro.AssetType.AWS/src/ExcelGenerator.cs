/*
 * Builds an Excel workbook from the AWS inventory stored in a manifest. Generate finds the first
 * entry whose name contains "inventory", reads it as JSON, and deserializes it into AwsRoot.
 * GenerateToStream then runs the workbook build on a thread-pool task: it adds a details sheet
 * first, then one sheet per resource type in a fixed order, and finally writes the workbook to the
 * stream. Progress goes from 10 to at most 90 across the sheets. Two sheets are included only when
 * their feature toggle is enabled in the manifest session. Cancellation is checked before each
 * sheet.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Aws.Common.Excel.DataSources;
using GartaTro.Aws.Common.Excel.Models;
using GartaTro.Aws.Common.Models;
using GartaTro.AssetType.AWS.Model.Excel.DataSources;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Common;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.ExcelGeneration;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Interfaces;
using GartaTro.ExcelGeneration.Models;
using Newtonsoft.Json.Linq;

namespace GartaTro.AssetType.AWS
{
    public class ExcelGenerator : IExcelGenerator
    {
        /// <summary>
        /// Provides both the entries searched for the inventory and the session used for feature
        /// toggles.
        /// </summary>
        private readonly IManifestConsumable _manifest;

        public ExcelGenerator(IManifestConsumable manifest)
        {
            _manifest = manifest;
        }

        /// <summary>
        /// The three steps depend on each other and run in order. If there is no inventory entry,
        /// an empty AwsRoot is produced and each sheet is built from that empty model.
        /// </summary>
        public async Task Generate(FileStream stream, IProgress<double> progress, CancellationToken cancellationToken)
        {
            var rootModel = await GetJsonFromManifest();
            var aws = rootModel.ToObject<AwsRoot>();
            await GenerateToStream(aws, stream, progress, cancellationToken);
        }

        private async Task<JToken> GetJsonFromManifest()
        {
            // Uses a substring match, so the first entry in enumeration order whose name contains
            // "inventory" wins. It matches the "inventory.json" entry written by AWSAdaptor.
            var fileEntryConsumable = _manifest.Entries.FirstOrDefault(x => x.Name.Contains("inventory"));

            if (fileEntryConsumable == null)
            {
                // Returns an empty object rather than null, so ToObject in Generate still
                // succeeds.
                return new JObject();
            }

            // Passes CancellationToken.None, so reading the entry cannot be canceled by the
            // caller's token.
            return await fileEntryConsumable.GetContentAsJsonAsync(CancellationToken.None).ConfigureAwait(false);
        }

        private Task GenerateToStream(AwsRoot aws, FileStream stream, IProgress<double> progress, CancellationToken cancellationToken)
        {
            // Passing the token to Task.Run means a token already canceled stops the work before
            // it starts. The ThrowIfCancellationRequested calls inside use the same token, so the
            // task ends as canceled rather than faulted.
            return Task.Run(() =>
            {
                var excelGenerator = new ExcelDocumentGenerator();
                var stylesheet = new DefaultStylesheetGenerator();
                // The stylesheet is set before any sheet is added.
                excelGenerator.SetStyleSheetGenerator(stylesheet);
                // The details sheet is registered through AddSheetGenerator, ahead of every
                // inventory sheet.
                var detailSheet = new ExcelDetailsSheetGenerator("Details", new DetailsDataSource().GetRows());
                excelGenerator.AddSheetGenerator(detailSheet);

                // The first 10 percent covers setup; AddExcelTabs reports values above 10 as each
                // sheet is added.
                progress.Report(10d);
                AddExcelTabs(excelGenerator, aws, progress, cancellationToken);
                // Reports 90 once the sheets are added, even though the last sheet reported less.
                // The final 10 percent covers writing to the stream.
                progress.Report(90d);

                // The caller owns the stream and closes it once writing completes.
                excelGenerator.Generate(stream);
            }, cancellationToken);
        }

        /// <summary>
        /// Each block checks for cancellation, builds rows from the inventory model, adds them as a
        /// sheet, and reports cumulative progress. The counter only advances for sheets that are
        /// actually added, so a skipped toggle block leaves no gap in the progress values.
        /// </summary>
        private void AddExcelTabs(ExcelDocumentGenerator excelGenerator, AwsRoot inventoryModel, IProgress<double> progress, CancellationToken cancellationToken)
        {
            // Each tab advances progress by 80 / 25 = 3.2. There are fewer tabs than 25 even with
            // both toggles on, so the last tab reports below 90.
            var totalExcelTabs = 25;
            var progressInPercentagePerSheet = (double)80 / totalExcelTabs; //So progress bar should take 80% out of total 100%
            // Starts at 1, so the first sheet reports 10 + 3.2 = 13.2.
            int reportProgressCounter = 1;

            // 1. CollectionStatus Sheet
            cancellationToken.ThrowIfCancellationRequested();
            var collectionStatusDataSource = new CollectionStatusDataSource();
            var collectionStatusRows = collectionStatusDataSource.GetRows(inventoryModel);
            excelGenerator.AddSheet(collectionStatusRows);
            ReportSheet(progress, progressInPercentagePerSheet, reportProgressCounter++);

            // 2. EC2 Instances(Running) Sheet
            cancellationToken.ThrowIfCancellationRequested();
            var ec2InstanceDataSource = new Ec2InstancesDataSource().GetRows(inventoryModel);
            excelGenerator.AddSheet(ec2InstanceDataSource);
            ReportSheet(progress, progressInPercentagePerSheet, reportProgressCounter++);

            // 3. Volumes Sheet
            cancellationToken.ThrowIfCancellationRequested();
            var ebsVolumes = new Ec2VolumesDataSource().GetRows(inventoryModel);
            excelGenerator.AddSheet(ebsVolumes);
            ReportSheet(progress, progressInPercentagePerSheet, reportProgressCounter++);

            // 4. Volumes Snapshot Sheet
            if (IsFeatureToggleEnabled("03_2022_35946_AWS_VOLUMES_SNAPSHOTS"))
            {
                // This sheet exists only when the toggle is enabled; otherwise the next sheet
                // takes its progress slot.
                cancellationToken.ThrowIfCancellationRequested();
                var volumesSnapshot = new VolumeSnapshotsDataSource().GetRows(inventoryModel);
                excelGenerator.AddSheet(volumesSnapshot);
                ReportSheet(progress, progressInPercentagePerSheet, reportProgressCounter++);
            }

            // 5. Network Interface Sheet
            cancellationToken.ThrowIfCancellationRequested();
            var ec2Eni = new Ec2NetworkInterfacesDataSource().GetRows(inventoryModel);
            excelGenerator.AddSheet(ec2Eni);
            ReportSheet(progress, progressInPercentagePerSheet, reportProgressCounter++);

            // 6. Elastic Load Balancers Sheet
            cancellationToken.ThrowIfCancellationRequested();
            var elb = new Ec2LoadBalancersDataSource().GetRows(inventoryModel);
            excelGenerator.AddSheet(elb);
            ReportSheet(progress, progressInPercentagePerSheet, reportProgressCounter++);

            // 7. Orphaned Volumes Sheet
            cancellationToken.ThrowIfCancellationRequested();
            var orphanedVolumes = new OrphanedVolumesDataSource().GetRows(inventoryModel);
            excelGenerator.AddSheet(orphanedVolumes);
            ReportSheet(progress, progressInPercentagePerSheet, reportProgressCounter++);

            // 8. S3 Sheet
            cancellationToken.ThrowIfCancellationRequested();
            var s3 = new S3BucketsDataSource().GetRows(inventoryModel);
            excelGenerator.AddSheet(s3);
            ReportSheet(progress, progressInPercentagePerSheet, reportProgressCounter++);

            // 9. Glacier Sheet
            cancellationToken.ThrowIfCancellationRequested();
            var glacierVaults = new GlacierVaultDataSource().GetRows(inventoryModel);
            excelGenerator.AddSheet(glacierVaults);
            ReportSheet(progress, progressInPercentagePerSheet, reportProgressCounter++);

            // 10. EFS Sheet
            cancellationToken.ThrowIfCancellationRequested();
            var efs = new EfsDataSource().GetRows(inventoryModel);
            excelGenerator.AddSheet(efs);
            ReportSheet(progress, progressInPercentagePerSheet, reportProgressCounter++);

            // 11. RDS Instances Sheet
            cancellationToken.ThrowIfCancellationRequested();
            var rdsInstances = new RdsInstancesDataSource().GetRows(inventoryModel);
            excelGenerator.AddSheet(rdsInstances);
            ReportSheet(progress, progressInPercentagePerSheet, reportProgressCounter++);

            // 12. RDS Database snapshot sheet
            if (IsFeatureToggleEnabled("03_2022_35949_AWS_RDS_SNAPSHOTS"))
            {
                // Like the volume snapshots block, it is skipped entirely when the toggle is off,
                // including the cancellation check and the progress report.
                cancellationToken.ThrowIfCancellationRequested();
                var rdsDbSnapshot = new RdsDatabaseSnapshotsDataSource().GetRows(inventoryModel);
                excelGenerator.AddSheet(rdsDbSnapshot);
                ReportSheet(progress, progressInPercentagePerSheet, reportProgressCounter++);
            }

            // 13. Aurora Clusters Sheet
            cancellationToken.ThrowIfCancellationRequested();
            var rdsAuroraClusters = new AuroraClustersDataSource().GetRows(inventoryModel);
            excelGenerator.AddSheet(rdsAuroraClusters);
            ReportSheet(progress, progressInPercentagePerSheet, reportProgressCounter++);

            // 14. ECS Clusters
            cancellationToken.ThrowIfCancellationRequested();
            var ecsClusters = new EcsClustersDataSource().GetRows(inventoryModel);
            excelGenerator.AddSheet(ecsClusters);
            ReportSheet(progress, progressInPercentagePerSheet, reportProgressCounter++);

            // 15. ECS Container Instance
            cancellationToken.ThrowIfCancellationRequested();
            var containerInstances = new EcsContainerInstanceDataSource().GetRows(inventoryModel);
            excelGenerator.AddSheet(containerInstances);
            ReportSheet(progress, progressInPercentagePerSheet, reportProgressCounter++);

            // 16. ECS Capacity Providers
            cancellationToken.ThrowIfCancellationRequested();
            var capacityProviders = new EcsCapacityProviderDataSource().GetRows(inventoryModel);
            excelGenerator.AddSheet(capacityProviders);
            ReportSheet(progress, progressInPercentagePerSheet, reportProgressCounter++);

            // 17. ECS Services
            cancellationToken.ThrowIfCancellationRequested();
            var ecsServices = new EcsServiceDataSource().GetRows(inventoryModel);
            excelGenerator.AddSheet(ecsServices);
            ReportSheet(progress, progressInPercentagePerSheet, reportProgressCounter++);

            // 18. ECS Task Definitions
            cancellationToken.ThrowIfCancellationRequested();
            var taskDefinitions = new EcsTaskDefinitionDataSource().GetRows(inventoryModel);
            excelGenerator.AddSheet(taskDefinitions);
            ReportSheet(progress, progressInPercentagePerSheet, reportProgressCounter++);

            // 19. ECS Tasks
            cancellationToken.ThrowIfCancellationRequested();
            var tasks = new EcsTasksDataSource().GetRows(inventoryModel);
            excelGenerator.AddSheet(tasks);
            ReportSheet(progress, progressInPercentagePerSheet, reportProgressCounter++);

            // 19. ECS Containers
            cancellationToken.ThrowIfCancellationRequested();
            var containers = new EcsContainersDataSource().GetRows(inventoryModel);
            excelGenerator.AddSheet(containers);
            ReportSheet(progress, progressInPercentagePerSheet, reportProgressCounter++);

            // 20. EKS Clusters Sheet
            cancellationToken.ThrowIfCancellationRequested();
            var eksCluster = new EksClustersDataSource().GetRows(inventoryModel);
            excelGenerator.AddSheet(eksCluster);
            ReportSheet(progress, progressInPercentagePerSheet, reportProgressCounter++);

            // 21. EKS Node Groups Sheet
            cancellationToken.ThrowIfCancellationRequested();
            var nodeGroups = new EksNodeGroupsDataSource().GetRows(inventoryModel);
            excelGenerator.AddSheet(nodeGroups);
            ReportSheet(progress, progressInPercentagePerSheet, reportProgressCounter++);

            // 22. EKS Fargate Profiles Sheet
            cancellationToken.ThrowIfCancellationRequested();
            var eksFargateProfile = new EksFargateProfilesDataSource().GetRows(inventoryModel);
            excelGenerator.AddSheet(eksFargateProfile);
            ReportSheet(progress, progressInPercentagePerSheet, reportProgressCounter++);

            // 23. EKS Fargate Profiles Selectors Sheet
            cancellationToken.ThrowIfCancellationRequested();
            var eksFargateProfileSelector = new EksFargateProfileSelectorsDataSource().GetRows(inventoryModel);
            excelGenerator.AddSheet(eksFargateProfileSelector);
            ReportSheet(progress, progressInPercentagePerSheet, reportProgressCounter++);

            // 24. EKS Addons Sheet
            cancellationToken.ThrowIfCancellationRequested();
            // The last sheet. With both toggles on it is sheet 24 and reports 10 + 3.2 * 24 =
            // 86.8; with both off it is sheet 22 and reports 80.4.
            var eksAddon = new EksAddonsDataSource().GetRows(inventoryModel);
            excelGenerator.AddSheet(eksAddon);
            ReportSheet(progress, progressInPercentagePerSheet, reportProgressCounter++);
        }

        /// <summary>
        /// A missing session or feature set counts as disabled, so the toggled sheets are left out.
        /// </summary>
        private bool IsFeatureToggleEnabled(string toggleName) => _manifest.Session?.Feature?.IsEnabled(toggleName) ?? false;

        private void ReportSheet(IProgress<double> progress, double progressPerSheet, int sheetNum)
        {
            // The value reported is the cumulative total after this sheet, not an increment; for
            // example, sheet 5 reports 10 + 3.2 * 5 = 26.
            progress.Report(10d + progressPerSheet * sheetNum); //Here progressPerSheet is total progress per sheet
        }
    }
}
