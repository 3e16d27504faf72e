/*
 * Maps each elastic pool to a row sorted by id, with DTU values defaulting when absent and storage
 * converted from MB by dividing by 1024.
 */
using System.Collections.Generic;
using System.Linq;
using GartaTro.Azure.Common.Excel.Interfaces;
using GartaTro.Azure.Common.Excel.Models;
using GartaTro.Azure.Common.Models;

namespace GartaTro.Azure.Common.Excel.DataSources
{
    public class SqlElasticPoolDataSource : ISheetDataSource<SqlElasticPool>
    {
        /// <summary>
        /// Returns null rather than an empty list when any link of the pool chain is null; for
        /// example 5120 MB storage gives 5 GB.
        /// </summary>
        public IList<SqlElasticPool> GetRows(AzureRoot azureRoot) => azureRoot?.Resources?.Databases?.ElasticPools?.Select(pool => new SqlElasticPool
        {
            Name = pool.Name,
            Id = pool.Id,
            State = pool.State,
            Location = pool.Location,
            Edition = pool.Edition,
            Dtu = pool.Dtu.GetValueOrDefault(),
            MaxDtu = pool.MaxDtu.GetValueOrDefault(),
            MinDtu = pool.MinDtu.GetValueOrDefault(),
            StorageGB = pool.StorageMB.GetValueOrDefault() / 1024
        })?.OrderBy(p => p.Id)?.ToList();
    }
}
