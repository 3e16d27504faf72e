using System.Collections.Generic;
using GartaTro.AssetType.SqlServer.Models;

namespace GartaTro.AssetType.SqlServer.Interfaces
{
    /// <summary>
    /// Reads the database file paths.
    /// </summary>
    public interface IFilePathsReader : IWorkloadsSqlReader<List<DatabaseFilePathModel>>
    {
    }
}
