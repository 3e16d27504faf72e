using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using GartaTro.AssetType.AWS.Tests;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Orchestrator;
using GartaTro.Collector.Next.Session;
using GartaTro.Collector.Telemetry;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GartaTro.Consumer.SaveToExcel.Tests
{
    public class SaveToExcelTests
    {
        [Fact]
        public async Task CollectionScript_CommitWritesTheAssetTypesWorkbook()
        {
            var folder = Directory.CreateTempSubdirectory("savetoexcel").FullName;
            using var moto = new MotoServer();
            var previousEndpoint = Environment.GetEnvironmentVariable("AWS_ENDPOINT_URL");
            Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL", moto.Endpoint);
            try
            {
                var script = @"{
                    'name': 'excel',
                    'collect': [ {
                        'id': 'AWS',
                        'config': { 'AccessKey': 'AKIAEXCEL', 'AccessKeySecret': 'excel-secret' },
                        'gather': [ { 'type': 'config' } ],
                        'consumers': [ { 'id': 'Output.SaveToExcel.1', 'config': { 'Path': '" + folder + @"' } } ]
                    } ]
                }";
                var collection = CollectorOrchestrator.MakeCollectionConfig(script, null, null, new VoidTelemetryCollector());
                await collection.RunAsync(new Progress<IProgressDetails>(), CancellationToken.None);
            }
            finally
            {
                Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL", previousEndpoint);
            }

            // No file name given: Collection_<asset type>, as written (no extension).
            using var document = SpreadsheetDocument.Open(Path.Combine(folder, "Collection_AWS"), false);
            var workbook = document.WorkbookPart;
            var sheets = workbook.Workbook.Sheets.Elements<Sheet>().ToList();
            // The account is empty: the generator leaves out empty resource sheets.
            Assert.Equal(new[] { "Details", "Collection Status" }, sheets.Select(s => s.Name.Value));
            var status = ((WorksheetPart)workbook.GetPartById(sheets[1].Id)).Worksheet.Descendants<Row>()
                .Select(r => string.Join("|", r.Elements<Cell>().Select(c => c.CellValue?.Text))).ToList();
            Assert.Contains(status, r => r.StartsWith("us-east-1|Success|", StringComparison.Ordinal));
        }

        [Fact]
        public async Task Commit_WithoutAGeneratorForTheAssetType_FailsAndLeavesNoFile()
        {
            var folder = Directory.CreateTempSubdirectory("savetoexcel").FullName;
            var session = new CollectorSession(null);
            var consumer = await session.MakeManifestConsumer("SaveToExcel",
                JObject.FromObject(new SaveToExcelConfig { Path = folder, Filename = "report.xlsx", AssetType = "GENAI" }), CancellationToken.None);

            var error = await Assert.ThrowsAsync<InvalidOperationException>(() => consumer.CommitAsync(new Progress<IProgressDetails>(), CancellationToken.None, default));
            Assert.Equal("Excel generator for GENAI was not found.", error.InnerException.Message);
            Assert.Empty(Directory.GetFiles(folder));
        }
    }
}
