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
        Date = (int)CellValues.Date,
        // Further names callers use for the same cell types; InlineString is written as a plain
        // string cell, since GenericDataSource fills only the cell value.
        String = (int)CellValues.String,
        InlineString = (int)CellValues.String,
        Numeric = (int)CellValues.Number,
        NUMERIC = (int)CellValues.Number,
        Integer = (int)CellValues.Number
    }
}
