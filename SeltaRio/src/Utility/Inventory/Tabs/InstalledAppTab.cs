/*
 * Describes one row of the "Applications" sheet, pairing a server name and its operating system
 * with one installed software title, all as string cells.
 */
using SeltaRio.Helper.Excel;

using DocumentFormat.OpenXml.Spreadsheet;

namespace SeltaRio.Utility.Inventory.Tabs
{
    [ExcelTab("Applications")]
    public sealed class InstalledAppTab
    {
        [ExcelCategory("Server Name", CellValues.String)]
        public string ServerName { get; set; }

        [ExcelCategory("Software Title", CellValues.String)]
        public string AppName { get; set; }

        [ExcelCategory("OS", CellValues.String)]
        public string ServerOS { get; set; }
    }
}
