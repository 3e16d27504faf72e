/*
 * Marks a class as a sheet source; GenericDataSource requires it and takes the sheet name, header
 * visibility and column autosizing from it, with autosizing on by default.
 */
using System;

namespace GartaTro.ExcelGeneration.Attributes
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class SheetAttribute : Attribute
    {
        public string Name { get; set; }
        public bool HideHeaders { get; set; }
        public bool EnableAutosizeColumns { get; set; }

        public SheetAttribute(string name = null, bool hideHeaders = false, bool enableAutosizeColumns = true)
        {
            this.Name = name;
            this.HideHeaders = hideHeaders;
            this.EnableAutosizeColumns = enableAutosizeColumns;
        }
    }
}
