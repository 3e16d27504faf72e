/*
 * Pairs a title with a prebuilt cell that carries its own value and style.
 */
using DocumentFormat.OpenXml.Spreadsheet;

namespace GartaTro.ExcelGeneration.Models
{
    public class ExcelDetailsRow
    {
        public string Title { get; set; }
        public Cell Value { get; set; }
    }
}
