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
        public SheetAttribute(string name = null, bool hideHeaders = false, bool enableAutosizeColumns = true)
        {
            this.Name = name;
            this.HideHeaders = hideHeaders;
            this.EnableAutosizeColumns = enableAutosizeColumns;
        }

        public string Name { get; set; }

        public bool HideHeaders { get; set; }

        public bool EnableAutosizeColumns { get; set; }
    }
}
