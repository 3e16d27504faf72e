using GartaTro.AssetType.SqlServer.Models;

namespace GartaTro.AssetType.SqlServer.Interfaces
{
    /// <summary>
    /// Reads the server summary (SERVERPROPERTY values).
    /// </summary>
    public interface ISqlSummaryReader : IWorkloadsSqlReader<SqlServerConfigurationModel>
    {
    }
}
