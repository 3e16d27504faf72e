/*
 * Collects the inventory items for one SQL Server instance.
 */
using System.Collections.Generic;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads.Models
{
    public class SqlServerInventoryModel
    {
        public List<SqlServerInventoryItemModel> InventoryItems { get; set; }

        public SqlServerInventoryModel()
        {
            // Starts empty rather than null, so callers can add items directly.
            this.InventoryItems = new List<SqlServerInventoryItemModel>();
        }
    }
}
