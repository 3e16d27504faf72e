/*
 * Marks a record class for GenericDataSource and supplies its sheet name, whether headers are
 * hidden and whether columns autosize; if no name is given, the type name is used.
 */
using System;

namespace GartaTro.ExcelGeneration.Attributes
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class SheetAttribute : Attribute
    {
        /// <summary>
        /// sheetName and hasHeader are other names for name and hideHeaders; the remaining named
        /// flags are taken so the record types that pass them compile, and change nothing here.
        /// </summary>
        public SheetAttribute(string name = null, bool hideHeaders = false, bool enableAutosizeColumns = true,
            string sheetName = null, bool hasHeader = true, bool splitSheets = false, bool autofilter = true,
            bool freezeTitle = false, bool mergeCellsInHeader = false, bool tabColorIsWhite = false,
            bool shouldFormatSheet = true, bool isLore = false, bool hideGreenlines = false, bool excludeSheet = false)
        {
            this.Name = name ?? sheetName;
            this.HideHeaders = hideHeaders || !hasHeader;
            this.EnableAutosizeColumns = enableAutosizeColumns;
        }

        public string Name { get; set; }

        public bool HideHeaders { get; set; }

        public bool EnableAutosizeColumns { get; set; }
    }
}
