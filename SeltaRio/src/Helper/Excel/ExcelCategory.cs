/*
 * Marks a property for spreadsheet export with its column text, the OpenXml cell type (String
 * unless given) and whether empty values hide it; all three are fixed once the attribute is
 * constructed.
 */
using System;
using DocumentFormat.OpenXml.Spreadsheet;


namespace SeltaRio.Helper.Excel
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ExcelCategory : Attribute
    {
        public ExcelCategory(string column, CellValues dataType = CellValues.String, bool hideIfEmpty = false)
        {
            Column = column;
            Datatype = dataType;
            HideIfEmpty = hideIfEmpty;
        }

        public string Column { get; private set; }

        public CellValues Datatype { get; private set; }

        public bool HideIfEmpty { get; private set; }
    }
}
