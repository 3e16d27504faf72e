using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.ExcelGeneration;
using GartaTro.ExcelGeneration.DataSources;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.RapidDiscovery.Orchestrator.Common;
using GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model;
using GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Utilities;

// The SaveToExcel consumer looks the generator up as "GartaTro.AssetType.<AssetType>.ExcelGenerator"
// among the loaded assemblies; the orchestrator commits with the asset type "RapidDiscovery".
namespace GartaTro.AssetType.RapidDiscovery
{
    /// <summary>
    /// Builds the report from the "devices.json" entry the orchestrator commits: the details sheet
    /// and one row per device on the "Discovered" sheet.
    /// </summary>
    public class ExcelGenerator : IExcelGenerator
    {
        private readonly IManifestConsumable _manifest;

        public ExcelGenerator(IManifestConsumable manifest)
        {
            Enforce.NotNull(manifest, nameof(manifest));
            _manifest = manifest;
        }

        public async Task Generate(FileStream stream, IProgress<double> progress, CancellationToken cancellationToken)
        {
            var devices = new List<RapidDiscoveryDevice>();
            var entry = _manifest.Entries.FirstOrDefault(x => x.Name == "devices.json");
            if (entry != null)
            {
                var json = await entry.GetContentAsJsonAsync(cancellationToken).ConfigureAwait(false);
                devices = json.ToObject<List<RapidDiscoveryDevice>>();
            }

            await Task.Run(() =>
            {
                var excelGenerator = new ExcelDocumentGenerator();
                excelGenerator.SetStyleSheetGenerator(new DefaultStylesheetGenerator());
                excelGenerator.AddSheetGenerator(new ExcelDetailsSheetGenerator("Details", new DetailsDataSource().GetRows()));
                progress.Report(10d);

                cancellationToken.ThrowIfCancellationRequested();
                var rows = ObjectMapper.Mapper.Map<IEnumerable<SheetDevices>>(devices);
                excelGenerator.AddSheetGenerator(new ExcelTableSheetGenerator(new GenericDataSource<SheetDevices>(rows)));
                progress.Report(90d);

                excelGenerator.Generate(stream);
            }, cancellationToken);
        }
    }
}
