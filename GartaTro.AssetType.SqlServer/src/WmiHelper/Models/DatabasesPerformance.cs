/*
 * Models one per-database row of a SQL Server performance counter class, such as those that
 * WmiQueryHelper.GetQueryForDatabasesClass queries with the _Total row excluded. Every counter is
 * held as a string, so callers must parse the values themselves.
 */
using System;
using GartaTro.AssetType.SqlServer.WmiHelper.Attributes;

namespace GartaTro.AssetType.SqlServer.WmiHelper.Models
{
    public class DatabasesPerformance : WMIInstance
    {
        [NameProperty("ActiveTransactions")]
        public string ActiveTransactions { get; set; }

        [NameProperty("Name")]
        public string DatabaseName { get; set; }

        [NameProperty("DataFilesSizeKB")]
        public string DataFilesSizeKB { get; set; }

        [NameProperty("PercentLogUsed")]
        public string PercentLogUsed { get; set; }

        [NameProperty("LogFilesUsedSizeKB")]
        public string LogFilesUsedSizeKB { get; set; }

        [NameProperty("LogFilesSizeKB")]
        public string LogFilesSizeKB { get; set; }

        [NameProperty("TrackedtransactionsPersec")]
        public string TrackedtransactionsPersec { get; set; }

        [NameProperty("TransactionsPersec")]
        public string TransactionsPersec { get; set; }

        /// <summary>
        /// Ignore keeps this timestamp out of the WMI property mapping, so its value does not come
        /// from the queried row.
        /// </summary>
        [Ignore]
        public DateTime CollectedTime { get; set; }
    }
}
