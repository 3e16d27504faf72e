using GartaTro.AssetType.SqlServer.Models;

namespace GartaTro.AssetType.SqlServer.Interfaces
{
    /// <summary>
    /// Reads the database inventory (sizes, log reuse, compatibility, recovery model).
    /// </summary>
    public interface ISqlInventoryReader : IWorkloadsSqlReader<SqlServerInventoryModel>
    {
    }
}
