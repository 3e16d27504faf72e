/*
 * Each member takes the numeric value of its matching CellValues member, so GenericDataSource
 * casts it straight to CellValues; Text maps to String.
 */
using DocumentFormat.OpenXml.Spreadsheet;

namespace GartaTro.ExcelGeneration.Models
{
    public enum DataType
    {
        Boolean = (int)CellValues.Boolean,
        Number = (int)CellValues.Number,
        Text = (int)CellValues.String,
        Date = (int)CellValues.Date
    }
}
