/*
 * Describes the "Clusters" worksheet: one row per cluster, giving its address, user, status and
 * message as plain text columns.
 */
using System.Diagnostics.CodeAnalysis;
using GartaTro.ExcelGeneration.Attributes;
using GartaTro.ExcelGeneration.Generators;
using GartaTro.ExcelGeneration.Models;

namespace GartaTro.AssetType.Kubernetes.DataContracts.InventoryReport
{
    [SheetAttribute("Clusters", false, true)]
    [ExcludeFromCodeCoverage]
    public class SheetClusters
    {
        /// <summary>
        /// The header says Cluster IP while the property is named Cluster, so whatever identifier
        /// the caller stores appears under that header.
        /// </summary>
        [ColumnAttribute("Cluster IP", DataType.String, 0, DefaultStyleIndex.Default)]
        public string Cluster { get; set; }

        [ColumnAttribute("User Name", DataType.String, 0, DefaultStyleIndex.Default)]
        public string Username { get; set; }

        [ColumnAttribute("Status", DataType.String, 0, DefaultStyleIndex.Default)]
        public string Status { get; set; }

        [ColumnAttribute("Message", DataType.String, 0, DefaultStyleIndex.Default)]
        public string Message { get; set; }
    }
}
