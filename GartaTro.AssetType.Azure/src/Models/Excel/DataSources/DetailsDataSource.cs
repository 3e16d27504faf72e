/*
 * Builds the three fixed rows of the workbook's Details sheet: generation date, build version and
 * glossary link.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Spreadsheet;
using GartaTro.AssetType.Azure.Interfaces;
using GartaTro.ExcelGeneration.Models;
using System.Collections.Generic;
using System.Reflection;

namespace GartaTro.AssetType.Azure.Models.Excel.DataSources
{
    public class DetailsDataSource : IExcelSheetDataSource<ExcelDetailsRow>
    {
        public IList<ExcelDetailsRow> GetRows()
        {
            var rows = new List<ExcelDetailsRow>();

            // The date is read in UTC each time GetRows runs, so every workbook records its own
            // generation time; StyleIndex selects an entry in the stylesheet.
            rows.Add(new ExcelDetailsRow
            {
                Title = "Date",
                Value = new Cell { CellValue = new CellValue(System.DateTime.UtcNow), DataType = new EnumValue<CellValues>(CellValues.Date), StyleIndex = 6 }
            });

            // GetExecutingAssembly returns the assembly that contains this class, so the version
            // shown is that assembly's, not the host application's.
            rows.Add(new ExcelDetailsRow
            {
                Title = "Collector Build Version",
                Value = new Cell { CellValue = new CellValue(Assembly.GetExecutingAssembly().GetName().Version.ToString()), DataType = new EnumValue<CellValues>(CellValues.String) }
            });

            // The link is stored as a plain string cell with its own style index.
            rows.Add(new ExcelDetailsRow
            {
                Title = "Glossary Knowledge Base Article Link",
                Value = new Cell { CellValue = new CellValue("https://support.example/hc/en-us/articles/1260802029590"), StyleIndex = 19, DataType = new EnumValue<CellValues>(CellValues.String) }
            });

            return rows;
        }
    }
}
