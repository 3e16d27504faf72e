using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Spreadsheet;
using GartaTro.ExcelGeneration.Models;
using System.Collections.Generic;
using System.Reflection;

namespace GartaTro.AssetType.AWS.Model.Excel.DataSources
{
    /// <summary>
    /// Rows of the report's Details sheet.
    /// </summary>
    public class DetailsDataSource
    {
        public IList<ExcelDetailsRow> GetRows()
        {
            var rows = new List<ExcelDetailsRow>();

            // Stamped with the UTC time the sheet is built; style 6 formats it as a date.
            rows.Add(new ExcelDetailsRow
            {
                Title = "Date",
                Value = new Cell { CellValue = new CellValue(System.DateTime.UtcNow), DataType = new EnumValue<CellValues>(CellValues.Date), StyleIndex = 6 }
            });

            rows.Add(new ExcelDetailsRow
            {
                Title = "Collector Build Version",
                Value = new Cell { CellValue = new CellValue(Assembly.GetExecutingAssembly().GetName().Version.ToString()), DataType = new EnumValue<CellValues>(CellValues.String) }
            });

            return rows;
        }
    }
}
