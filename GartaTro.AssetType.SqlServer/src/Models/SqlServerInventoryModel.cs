/*
 * Lists per-database inventory items; the constructor starts an empty list, so callers can add
 * items without a null check.
 */
using System.Collections.Generic;

namespace GartaTro.AssetType.SqlServer.Models
{
    public class SqlServerInventoryModel
    {
        public List<SqlServerInventoryItemModel> InventoryItems { get; set; }

        public SqlServerInventoryModel()
        {
            InventoryItems = new List<SqlServerInventoryItemModel>();
        }
    }
}
