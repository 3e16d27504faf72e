/*
 * Two attributes that carry Excel export metadata. ExcelTab names a tab on a class, and
 * ExcelCategory gives a property its column name, a cell data type (String unless given) and a
 * hide-if-empty flag. Both are fixed at construction.
 */
using DocumentFormat.OpenXml.Spreadsheet;

namespace SeltaRio.Helper.Excel
{
    [System.AttributeUsage(System.AttributeTargets.Property)]
    public sealed class ExcelCategory : System.Attribute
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

    [System.AttributeUsage(System.AttributeTargets.Class)]
    public sealed class ExcelTab : System.Attribute
    {
        public ExcelTab(string tab)
        {
            Tab = tab;
        }

        public string Tab { get; private set; }
    }
}
