/*
 * Maps one row of a per-database SQL Server performance counter class, with every counter kept as
 * a string and bound by NameProperty. It carries no ClassProperty, and
 * WmiQueryHelper.GetQueryForDatabasesClass builds matching per-database query text that excludes
 * the _Total row.
 */
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.WmiHelper;
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.WmiHelper.Attributes;
using System;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads.WmiHelper.Models
{
    public class DatabasesPerformance : WMIInstance
    {
        /// <summary>
        /// Marked Ignore, so it is not a WMI property; nothing here assigns it.
        /// </summary>
        [Ignore]
        public DateTime CollectedTime { get; set; }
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
    }
}
