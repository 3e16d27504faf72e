/*
 * Defines the GPU sheet's row as four text columns: server, OS, GPU and service tag, each tagged
 * by ExcelCategory with a String cell type.
 */
using DocumentFormat.OpenXml.Spreadsheet;
using SeltaRio.Helper.Excel;
using System;

namespace SeltaRio.Utility.Inventory.Tabs
{
    [ExcelTab("GPU")]
    public sealed class GPUTab
    {
        [ExcelCategory("Server", CellValues.String)]
        public string Server { get; set; }
        [ExcelCategory("OS", CellValues.String)]
        public string OS { get; set; }
        [ExcelCategory("GPU", CellValues.String)]
        public string GPU { get; set; }
        [ExcelCategory("Service tag", CellValues.String)]
        public string ServiceTag { get; set; }
    }
}
