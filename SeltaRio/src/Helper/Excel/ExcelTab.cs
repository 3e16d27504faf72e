/*
 * Attaches a tab name to a class for spreadsheet export; the name is fixed at construction.
 */
using System;


namespace SeltaRio.Helper.Excel
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExcelTab : Attribute
    {
        public ExcelTab(string tab)
        {
            Tab = tab;
        }

        public string Tab { get; private set; }
    }
}
