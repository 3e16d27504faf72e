/*
 * Builds an Excel inventory workbook for Kubernetes clusters from the collector manifest. Generate
 * first loads every manifest entry whose name contains "inventory" into KubernetesInventory
 * objects. On a worker task it then registers a stylesheet, a Details sheet, a clusters sheet and
 * one table sheet per inventory section, and writes the workbook to the stream. Each section sheet
 * is built by AddDataSheet, which gathers a named list property from every cluster by reflection
 * through AccumulateDataSection, maps it with AutoMapper to a sheet row type, and adds the sheet
 * only when there are rows. Progress is split into two steps: loading data, then building sheets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.ExcelGeneration;
using GartaTro.ExcelGeneration.Models;
using GartaTro.ExcelGeneration.Interfaces;
using System.IO;
using System.Reflection;
using System.Threading;
using AutoMapper;
using GartaTro.AssetType.Kubernetes.DataContracts.InventoryReport;
using GartaTro.AssetType.Kubernetes.DataModel.DomainModels;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Progress;
using GartaTro.Collector.Common.Trace;
using GartaTro.ExcelGeneration.DataSources;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.Kubernetes.Utilities;

namespace GartaTro.AssetType.Kubernetes
{
    public class ExcelGenerator : IExcelGenerator
    {
        /// <summary>
        /// Source of the inventory entries and of the session used for logging and feature checks.
        /// </summary>
        private readonly IManifestConsumable _manifest;
        private readonly ITrace _trace;

        public ExcelGenerator(IManifestConsumable manifest)
        {
            Enforce.NotNull(manifest, nameof(manifest));
            _manifest = manifest;
            // When Session is null, a null log is handed to the ContextLogger.
            _trace = new ContextLogger(manifest.Session?.Log, "Kubernetes.ExcelGenerator");
        }

        public async Task Generate(FileStream stream, IProgress<double> progress, CancellationToken cancellationToken)
        {
            // The outer progress is divided into two steps: the first is given to manifest loading
            // and the second to sheet building.
            var generateProgress = new StepProgressHandlerDouble(progress, 2, _trace);
            // This is null when the manifest has no inventory entries; AddExcelTabs then adds no
            // cluster sheets, and the workbook still gets its Details sheet.
            var clusters = await GetDataFromManifest(generateProgress.NextStepProgress(), cancellationToken);

            // Workbook assembly runs on the thread pool; the token only stops the task from
            // starting, while AddDataSheet checks it again between sheets.
            await Task.Run(() =>
            {
                var excelGenerator = new ExcelDocumentGenerator();
                var stylesheetGenerator = new DefaultStylesheetGenerator();
                excelGenerator.SetStyleSheetGenerator(stylesheetGenerator);

                // The Details sheet is registered before any cluster data sheet.
                var detailsSheetGenerator =
                    new ExcelDetailsSheetGenerator("Details", new DetailsDataSource().GetRows());
                excelGenerator.AddSheetGenerator(detailsSheetGenerator);

                progress.Report(10);

                AddExcelTabs(excelGenerator, clusters, generateProgress.NextStepProgress(), cancellationToken);

                // Output is written to the stream only after all sheet generators have been
                // registered.
                excelGenerator.Generate(stream);
            }, cancellationToken);

            generateProgress.Complete();
        }

        private void AddExcelTabs(ExcelDocumentGenerator excelGenerator, List<KubernetesInventory> clusters,
            IProgress<IProgressDetails> progress, CancellationToken cancellationToken)
        {
            // Sheet building is split into two sub-steps; only the first is advanced explicitly,
            // and Complete closes the rest.
            var extProgress = new StepProgressHandler(progress, 2, _trace);
            extProgress.NextStepProgress();

            // On cancellation or missing data, this returns before any cluster sheet is added,
            // leaving only the Details sheet.
            if (cancellationToken.IsCancellationRequested || clusters == null)
            {
                extProgress.Complete();
                return;
            }

            // Each cluster gives one row, except that a Message with several lines gives one row
            // per non-empty line.
            var rows = new List<SheetClusters>();
            foreach (var cluster in clusters)
            {
                if (string.IsNullOrWhiteSpace(cluster.Message))
                {
                    rows.Add(ObjectMapper.Mapper.Map<KubernetesInventory, SheetClusters>(cluster));
                }
                else
                {
                    // Only the first line's row carries the mapped cluster columns. For Message
                    // "a\nb" this produces a full row with Message "a", then a row that is empty
                    // except for Message "b".
                    var isfirst = true;
                    var messageList =
                        cluster.Message.Split(new[] {"\n"}, System.StringSplitOptions.RemoveEmptyEntries);
                    foreach (var sentence in messageList)
                    {
                        SheetClusters resultRow = null;

                        if (isfirst)
                        {
                            resultRow = ObjectMapper.Mapper.Map<KubernetesInventory, SheetClusters>(cluster);
                            isfirst = false;
                        }
                        else
                        {
                            resultRow = new SheetClusters();
                        }

                        resultRow.Message = sentence;

                        rows.Add(resultRow);
                    }
                }
            }

            // The clusters sheet is always added at this point, even when rows is empty because
            // the cluster list was empty.
            GartaTro.ExcelGeneration.Generators.ExcelTableSheetGenerator excelSheetGenerator =
                new GartaTro.ExcelGeneration.Generators.ExcelTableSheetGenerator(new GenericDataSource<SheetClusters>(rows));
            excelGenerator.AddSheetGenerator(excelSheetGenerator);

            // The section strings must match KubernetesInventory property names exactly; a
            // mismatch makes AccumulateDataSection return nothing, and the sheet is silently
            // skipped.
            AddDataSheet<DataContracts.InventoryReport.SheetNodes, KubernetesNode>(excelGenerator, clusters,
                "Nodes", cancellationToken);
            AddDataSheet<DataContracts.InventoryReport.SheetPods, KubernetesPodAndContainers>(excelGenerator,
                clusters, "PodsAndContainers", cancellationToken);

            // we need to create a custom report for PodsAndContainers as the Contiainer details are a property of the Pods structure
            if (clusters != null && clusters.Any())
            {
                // Containers are stored inside each pod rather than as their own section, so they
                // are collected from the pods and flattened into a separate containers sheet.
                var allPodsAndContainers =
                    AccumulateDataSection<KubernetesInventory, KubernetesPodAndContainers>(clusters,
                        "PodsAndContainers");
                if (allPodsAndContainers.Any())
                {
                    var allContainers = new List<KubernetesContainer>();

                    foreach (var item in allPodsAndContainers)
                        allContainers.AddRange(item.Containers);

                    excelSheetGenerator =
                        new GartaTro.ExcelGeneration.Generators.ExcelTableSheetGenerator(
                            new GenericDataSource<SheetContainers>(
                                ObjectMapper.Mapper.Map<IEnumerable<SheetContainers>>(allContainers)));
                    excelGenerator.AddSheetGenerator(excelSheetGenerator);
                }
            }

            // Every remaining section follows the same pattern, and sheets are registered in the
            // order of these calls.
            AddDataSheet<SheetNodeVolumeAttachments, KubernetesNodeVolumeAttachment>(excelGenerator, clusters,
                "NodeVolumeAttachments", cancellationToken);
            AddDataSheet<SheetVolumes, KubernetesVolume>(excelGenerator, clusters, "Volumes", cancellationToken);
            AddDataSheet<SheetPersistentVolumeClaims, KubernetesPersistentVolumeClaims>(excelGenerator, clusters,
                "PersistentVolumeClaims", cancellationToken);
            AddDataSheet<SheetCsiPersistentVolume, KubernetesCsiPersistentVolume>(excelGenerator, clusters,
                "CsiPersistentVolumes", cancellationToken);
            AddDataSheet<SheetLocalK8PersistentVolume, KubernetesLocalPersistentVolume>(excelGenerator, clusters,
                "LocalPersistentVolumes", cancellationToken);
            AddDataSheet<SheetAwsEbsPersistentVolume, KubernetesAwsEbsPersistentVolume>(excelGenerator, clusters,
                "AwsEbsPersistentVolumes", cancellationToken);
            AddDataSheet<SheetAzureDiskPersistentVolume, KubernetesAzureDiskPersistentVolume>(excelGenerator,
                clusters, "AzureDiskPersistentVolumes", cancellationToken);
            AddDataSheet<SheetAzureFilePersistentVolume, KubernetesAzureFilePersistentVolume>(excelGenerator,
                clusters, "AzureFilePersistentVolumes", cancellationToken);
            AddDataSheet<SheetGceDiskPersistentVolume, KubernetesGceDiskPersistentVolume>(excelGenerator,
                clusters, "GceDiskPersistentVolumes", cancellationToken);
            AddDataSheet<SheetCephfsPersistentVolume, KubernetesCephfsPersistentVolume>(excelGenerator,
                clusters, "CephfsPersistentVolumes", cancellationToken);
            AddDataSheet<SheetCinderPersistentVolume, KubernetesCinderPersistentVolume>(excelGenerator,
                clusters, "CinderPersistentVolumes", cancellationToken);
            AddDataSheet<SheetFibreChannelPersistentVolume, KubernetesFibreChannelPersistentVolume>(
                excelGenerator,
                clusters, "FibreChannelPersistentVolumes", cancellationToken);
            AddDataSheet<SheetFlexVolumePersistentVolume, KubernetesFlexVolumePersistentVolume>(excelGenerator,
                clusters, "FlexVolumePersistentVolumes", cancellationToken);
            AddDataSheet<SheetFlockerPersistentVolume, KubernetesFlockerPersistentVolume>(excelGenerator,
                clusters, "FlockerPersistentVolumes", cancellationToken);
            AddDataSheet<SheetGlusterfsPersistentVolume, KubernetesGlusterFsVolumePersistentVolume>(excelGenerator,
                clusters, "GlusterFsVolumePersistentVolumes", cancellationToken);
            AddDataSheet<SheetIscsiDiskPersistentVolume, KubernetesIscsiDiskPersistentVolume>(excelGenerator,
                clusters, "IscsiDiskPersistentVolumes", cancellationToken);
            AddDataSheet<SheetNfsPersistentVolume, KubernetesNfsPersistentVolume>(excelGenerator, clusters,
                "NfsPersistentVolumes", cancellationToken);
            AddDataSheet<SheetPhotonPersistentVolume, KubernetesPhotonPdPersistentVolume>(excelGenerator,
                clusters, "PhotonPdVolumePersistentVolumes", cancellationToken);
            AddDataSheet<SheetPortworxVolumePersistentVolume, KubernetesPortworxPersistentVolume>(excelGenerator,
                clusters, "PortworxVolumePersistentVolumes", cancellationToken);
            AddDataSheet<SheetQuobyteVolumePersistentVolume, KubernetesQuobytePersistentVolume>(excelGenerator,
                clusters, "QuobyteVolumePersistentVolumes", cancellationToken);
            AddDataSheet<SheetRbdVolumePersistentVolume, KubernetesRbdPersistentVolume>(excelGenerator,
                clusters, "RbdVolumePersistentVolumes", cancellationToken);
            AddDataSheet<SheetScaleIoPersistentVolume, KubernetesScaleIOPersistentVolume>(excelGenerator,
                clusters, "ScaleIOVolumePersistentVolumes", cancellationToken);
            AddDataSheet<SheetStorageOsPersistentVolume, KubernetesStorageOsPersistentVolume>(excelGenerator,
                clusters, "StorageOsVolumePersistentVolumes", cancellationToken);
            AddDataSheet<SheetVsphereVolumePersistentVolume, KubernetesVSphereVolumePersistentVolume>(
                excelGenerator,
                clusters, "VSpherePersistentVolumes", cancellationToken);
            AddDataSheet<SheetStorageClasses, KubernetesStorageClass>(excelGenerator, clusters,
                "StorageClasses", cancellationToken);
            AddDataSheet<SheetCSIDrivers, KubernetesCsiDriver>(excelGenerator, clusters,
                "CsiDrivers", cancellationToken);
            AddDataSheet<SheetVolumeSnapshots, KubernetesVolumeSnapshot>(excelGenerator, clusters,
                "VolumeSnapshots", cancellationToken);
            AddDataSheet<SheetVolumeSnapshotContents, KubernetesVolumeSnapshotContent>(excelGenerator, clusters,
                "VolumeSnapshotContents", cancellationToken);
            AddDataSheet<SheetReplicaSets, KubernetesReplicaSet>(excelGenerator, clusters, "ReplicaSets",
                cancellationToken);
            AddDataSheet<SheetStatefulSet, KubernetesStatefulSet>(excelGenerator, clusters, "StatefulSets",
                cancellationToken);

            // Marks sheet building as finished.
            extProgress.Complete();
        }

        /// <summary>
        /// Concatenates the List&lt;T2&gt; held in the property named member across all items. For
        /// example, with clusters A holding 2 nodes and B holding a null list, this returns 2
        /// items. The property is looked up once, on the runtime type of the first item, and reused
        /// for every item. A property whose value is not a List&lt;T2&gt; makes the cast throw
        /// InvalidCastException.
        /// </summary>
        private List<T2> AccumulateDataSection<T1, T2>(List<T1> inv, string member)
        {
            var accumulatedList = new List<T2>();

            // An empty list is returned rather than calling First, which would throw on an empty
            // sequence.
            if (inv.Count == 0)
                return accumulatedList;

            var first = inv.First();
            var itemType = first.GetType();
            // GetProperty with only a name finds public properties by case-sensitive match.
            var memberInfo = itemType.GetProperty(member);

            // An unknown property name gives an empty result instead of an error.
            if (memberInfo == null)
                return accumulatedList;

            foreach (var item in inv)
            {
                var list = (List<T2>) memberInfo.GetValue(item, null);
                // Clusters whose section is null contribute nothing.
                if (list != null) accumulatedList.AddRange(list);
            }

            return accumulatedList;
        }

        private void AddDataSheet<TSheet, TDetail>(ExcelDocumentGenerator excelGenerator, List<KubernetesInventory> clusters,
            string section, CancellationToken cancellationToken)
        {
            // Unlike the early return in AddExcelTabs, cancellation here throws
            // OperationCanceledException, which ends workbook generation before the stream is
            // written.
            cancellationToken.ThrowIfCancellationRequested();
            if (clusters != null && clusters.Any())
            {
                var resultList = AccumulateDataSection<KubernetesInventory, TDetail>(clusters, section);
                if (resultList != null && resultList.Any())
                {
                    var excelSheetGenerator =
                        new GartaTro.ExcelGeneration.Generators.ExcelTableSheetGenerator(
                            new GenericDataSource<TSheet>(ObjectMapper.Mapper.Map<IEnumerable<TSheet>>(resultList)));
                    excelGenerator.AddSheetGenerator(excelSheetGenerator);
                }
            }
        }

        private async Task<List<KubernetesInventory>> GetDataFromManifest(IProgress<IProgressDetails> progress,
            CancellationToken cancellationToken)
        {
            // Loading is split into three steps: selecting entries, reading them, and finishing.
            var getDataProgress = new StepProgressHandler(progress, 3, _trace);
            var clusters = new List<KubernetesInventory>();

            try
            {
                getDataProgress.NextStep();

                // The name filter is a case-sensitive substring match, so a name such as
                // "Inventory" would not be picked up.
                var inventoryEntries = _manifest.Entries.Where(x => x.Name.Contains("inventory")).ToList();
                if (inventoryEntries == null || inventoryEntries.Count == 0)
                {
                    // Returns null rather than an empty list; the finally block still completes
                    // progress.
                    return null;
                }

                getDataProgress.NextStep();

                foreach (var manifestEntry in inventoryEntries)
                {
                    // Entries are read one at a time, in manifest order, and each must deserialize
                    // into a single KubernetesInventory.
                    var json = await manifestEntry.GetContentAsJsonAsync(cancellationToken).ConfigureAwait(false);
                    var clusterData = json.ToObject<KubernetesInventory>();
                    clusters.Add(clusterData);
                }


                getDataProgress.NextStep();
            }
            finally
            {
                // Runs on success, early return or exception, so the progress step is always
                // closed.
                getDataProgress.Complete();
            }

            return clusters;
        }

        private bool IsFeatureToggleEnabled(string toggleName)
        {
            // Returns false when there is no session or no feature service, as well as when the
            // toggle is off.
            return _manifest.Session?.Feature?.IsEnabled(toggleName) ?? false;
        }
    }
}
