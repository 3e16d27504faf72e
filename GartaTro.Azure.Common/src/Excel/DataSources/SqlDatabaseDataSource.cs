using System;
using System.Collections.Generic;
using System.Linq;
using GartaTro.Azure.Common.Excel.Interfaces;
using GartaTro.Azure.Common.Excel.Models;
using GartaTro.Azure.Common.Models;

namespace GartaTro.Azure.Common.Excel.DataSources
{
    /// <summary>
    /// One row per database, ordered by id, with its server found by id prefix.
    /// </summary>
    public class SqlDatabaseDataSource : ISheetDataSource<SqlDatabase>
    {
        public IList<SqlDatabase> GetRows(AzureRoot azureRoot)
        {
            var rows = new List<SqlDatabase>();

            var databases = azureRoot?.Resources?.Databases?.Databases?.OrderBy(d => d.Id);
            var servers = azureRoot?.Resources?.Databases?.Servers?.OrderBy(s => s.Id);

            if (databases == null)
                return rows;

            foreach (var database in databases)
            {
                // A database id begins with its server's id and a path separator, so the first server
                // whose id followed by '/' is a prefix is taken; servers are in id order, so of two
                // prefix matches the shorter id wins.
                var server = servers?.FirstOrDefault(s => database.Id.StartsWith(s.Id + "/", StringComparison.InvariantCulture));

                // Server columns stay null when no server id matches.
                rows.Add(new SqlDatabase
                {
                    ServerName = server?.Name,
                    ServerId = server?.Id,
                    ServerState = server?.State,
                    Location = server?.Location,
                    ServerKind = server?.Kind,
                    DatabaseName = database.Name,
                    Id = database.Id,
                    DatabaseKind = database.Kind,
                    DatabaseId = database.DatabaseId,
                    DatabaseMaxSize = (database.maxSizeBytes / 1024 / 1024 / 1024),
                    DatabaseStatus = database.Status,
                    DefaultSecondaryLocation = database.DefaultSecondaryLocation,
                    Edition = database.Edition,
                    ServiceObjective = database.ServiceLevelObjective,
                    ElasticPoolName = database.ElasticPoolName
                });
            }
            return rows;
        }
    }
}
