/*
 * Defines a two-column name and detail row for the Details sheet, with both values stored as text.
 */
using DocumentFormat.OpenXml.Spreadsheet;
using SeltaRio.Helper.Excel;
using System;

namespace SeltaRio.Utility.Inventory.Tabs
{
    [ExcelTab("Details")]
    public sealed class ProjectDetails
    {
        [ExcelCategory("Name", CellValues.String)]
        public String Name { get; set; }
        [ExcelCategory("Detail", CellValues.String)]
        public String Detail { get; set; }
    }
}
