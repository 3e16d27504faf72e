namespace GartaTro.AssetType.SqlServer.WmiHelper.Models.Performance
{
    /// <summary>
    /// Compilations per batch = SQLCompilationsPersec / BatchRequestsPersec, e.g. 150 / 1000 =
    /// 0.15. Skip it when batches are zero or null.
    /// </summary>
    public class SqlStatistics : WMIInstance
    {
        /// <summary>
        /// Number of Transact-SQL command batches received per second. 
        /// This statistic is affected by all constraints (such as I/O, number of users, cachesize, complexity of requests, and so on).
        /// High batch requests mean good throughput.
        /// </summary>
        [Attributes.NameProperty("BatchRequestsPersec")]
        public ulong? BatchRequestsPersec { get; set; }

        /// <summary>
        /// Number of SQL compilations per second. 
        /// Indicates the number of times the compile code path is entered. 
        /// Includes compiles caused by statement-level recompilations in SQL Server.
        /// </summary>
        [Attributes.NameProperty("SQLCompilationsPersec")]
        public ulong? SQLCompilationsPersec { get; set; }
    }
}
