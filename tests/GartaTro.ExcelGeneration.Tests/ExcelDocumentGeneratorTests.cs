using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using GartaTro.ExcelGeneration;
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.DataSources;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;
using Xunit;

namespace GartaTro.ExcelGeneration.Tests
{
    [Sheet("Servers")]
    public class ServerRow
    {
        [Column("Name", DataType.String)]
        public string Name { get; set; }

        [Column(header: "Cores", dataType: DataType.Integer, styleIndex: DefaultStyleIndex.IntThousandSeparated)]
        public int Cores { get; set; }

        [Column("Seen", DataType.Date, 0, DefaultStyleIndex.DateOnlyLeftAlignedCellFormat)]
        public DateTime Seen { get; set; }

        [Column(Name = "Virtual", DataType = DataType.Boolean)]
        public bool Virtual { get; set; }

        public string NotAColumn { get; set; }
    }

    public class ExcelDocumentGeneratorTests
    {
        [Fact]
        public void Generate_WritesDetailsTableAndIndexSheets_ReadableWithOpenXml()
        {
            var rows = new List<ServerRow>
            {
                new ServerRow { Name = "web1", Cores = 1200, Seen = new DateTime(2023, 3, 1, 12, 0, 0), Virtual = true, NotAColumn = "x" },
                new ServerRow { Name = "db1", Cores = 8, Seen = new DateTime(2023, 3, 2), Virtual = false },
            };
            var generator = new ExcelDocumentGenerator();
            generator.SetStyleSheetGenerator(new DefaultStylesheetGenerator());
            generator.AddSheetGenerator(new ExcelDetailsSheetGenerator("Details", new[]
            {
                new ExcelDetailsRow { Title = "Collected by", Value = new Cell { CellValue = new CellValue("tester"), DataType = CellValues.String } },
            }));
            generator.AddSheetGenerator(new ExcelTableSheetGenerator(new GenericDataSource<ServerRow>(rows), "TableStyleMedium2"));

            using var stream = new MemoryStream();
            generator.Generate(stream, withIndexPage: true);

            stream.Position = 0;
            using var document = SpreadsheetDocument.Open(stream, false);
            var workbookPart = document.WorkbookPart;
            var sheets = workbookPart.Workbook.Sheets.Elements<Sheet>().ToList();
            Assert.Equal(new[] { "Index", "Details", "Servers" }, sheets.Select(s => s.Name.Value));
            WorksheetPart Part(string name) => (WorksheetPart)workbookPart.GetPartById(sheets.Single(s => s.Name == name).Id);

            // Table sheet: header row, then one row per record, typed and styled by [Column].
            var servers = Part("Servers");
            var tableRows = servers.Worksheet.Descendants<Row>().Select(r => r.Elements<Cell>().ToList()).ToList();
            Assert.Equal(new[] { "Name", "Cores", "Seen", "Virtual" }, tableRows[0].Select(c => c.CellValue.Text));
            Assert.Equal(new[] { "web1", "1200", "44986.5", "1" }, tableRows[1].Select(c => c.CellValue.Text));
            Assert.Equal(new[] { "db1", "8", "44987", "0" }, tableRows[2].Select(c => c.CellValue.Text));
            Assert.Equal(new[] { CellValues.String, CellValues.Number, CellValues.Number, CellValues.Boolean }, tableRows[1].Select(c => c.DataType.Value));
            Assert.Equal(new uint[] { 0, 16, 6, 0 }, tableRows[1].Select(c => c.StyleIndex.Value));
            var table = servers.TableDefinitionParts.Single().Table;
            Assert.Equal("A1:D3", table.Reference.Value);
            Assert.Equal("TableStyleMedium2", table.TableStyleInfo.Name.Value);
            Assert.Equal(new[] { "Name", "Cores", "Seen", "Virtual" }, table.TableColumns.Elements<TableColumn>().Select(c => c.Name.Value));

            // Details sheet: banner image from the assembly's resources, then title/value rows.
            var details = Part("Details");
            var image = details.DrawingsPart.ImageParts.Single();
            using (var imageStream = image.GetStream())
            {
                var header = new byte[8];
                imageStream.Read(header, 0, 8);
                Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A }, header);
            }
            var detailsRow = details.Worksheet.Descendants<Row>().Last().Elements<Cell>().Select(c => c.CellValue.Text);
            Assert.Equal(new[] { "Collected by", "tester" }, detailsRow);

            // Index sheet: one link per sheet added before it.
            var links = Part("Index").Worksheet.Descendants<Hyperlink>().Select(h => (h.Reference.Value, h.Location.Value));
            Assert.Equal(new[] { ("B3", "'Details'!A1"), ("B4", "'Servers'!A1") }, links);

            // Every stored style index points at a cell format the stylesheet defines.
            var formats = workbookPart.WorkbookStylesPart.Stylesheet.CellFormats.Elements<CellFormat>().Count();
            Assert.All(tableRows.SelectMany(r => r), c => Assert.True(c.StyleIndex.Value < formats));
        }
    }
}
