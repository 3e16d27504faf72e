/*
 * Writes a plain worksheet with no table by streaming XML through OpenXmlWriter rather than
 * building the element tree in memory. Column definitions are written before sheet data because
 * SpreadsheetML requires cols to precede sheetData; both writers come from
 * ExcelSheetGeneratorBase.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using GartaTro.ExcelGeneration.Helpers;
using GartaTro.ExcelGeneration.Interfaces;

namespace GartaTro.ExcelGeneration.Generators
{
    public class ExcelBasicSheetGenerator : ExcelSheetGeneratorBase
    {
        public ExcelBasicSheetGenerator(string sheetName, IExcelTableSheetDataSource sheetDataSource) : base(sheetName, sheetDataSource, false, false)
        {
        }

        public ExcelBasicSheetGenerator(IExcelSheetDataSource sheetDataSource) : base(sheetDataSource)
        {
        }

        public override void Generate(uint sheetIndex, WorksheetPart worksheetPart)
        {
            ValidationHelper.ValidateNullObject(worksheetPart, nameof(worksheetPart));

            using (var writer = OpenXmlWriter.Create(worksheetPart))
            {
                writer.WriteStartElement(new Worksheet());
                WriteColumns(writer);
                WriteSheetData(writer);

                writer.WriteEndElement();
            }
        }
    }
}
