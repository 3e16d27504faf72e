/*
 * Builds WMI performance class names and database queries from a SQL Server instance name,
 * removing any underscores first.
 */
using System;
using System.Linq;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads.WmiHelper
{
    public static class WmiQueryHelper
    {
        public static string GetQueryForDatabasesClass(string instance, bool formatted = false)
        {
            instance = GetSanitizedInstanceName(instance);

            // formatted picks the PerfFormattedData classes; the default picks PerfRawData.
            string type = formatted == true ? "PerfFormattedData" : "PerfRawData";

            // The where clause drops the _Total aggregate row, so only per-database rows remain.
            return $"select * from Win32_{type}_{GetInstanceName(instance)}Databases where name<>'_Total'";
        }

        public static string GetInstanceName(string instance)
        {
            instance = GetSanitizedInstanceName(instance);

            string sanitizedInstance = instance.Replace("$", string.Empty);

            // A name containing $ becomes its $-less form twice, so SQL$X gives SQLX_SQLX; any
            // other name gets _SQLServer appended.
            return instance.Contains("$") ? $"{sanitizedInstance}_{sanitizedInstance}" : $"{instance}_SQLServer";
        }

        private static string GetSanitizedInstanceName(string instance)
        {
            return instance.Replace("_", string.Empty);
        }

    }
}
