/*
 * Builds instance name parts and WQL queries for SQL Server's per-database performance counter
 * classes.
 */
namespace GartaTro.AssetType.SqlServer.WmiHelper
{
    public static class WmiQueryHelper
    {
        public static string GetQueryForDatabasesClass(string instance, bool formatted = false)
        {
            const string DATABASE_CLASS_TEMPLATE = "select * from Win32_{0}_{1}Databases where name<>'_Total'";
            instance = GetSanitizedInstanceName(instance);
            var type = formatted ? "PerfFormattedData" : "PerfRawData";
            // For example, MSSQLSERVER gives Win32_PerfRawData_MSSQLSERVER_SQLServerDatabases, and
            // MSSQL$SALES gives Win32_PerfRawData_MSSQLSALES_MSSQLSALESDatabases.
            return string.Format(DATABASE_CLASS_TEMPLATE, type, GetInstanceName(instance));
        }

        public static string GetInstanceName(string instance)
        {
            instance = GetSanitizedInstanceName(instance);
            var sqlInstance = instance.Replace("$", string.Empty);
            return instance.Contains("$") ? $"{sqlInstance}_{sqlInstance}" : $"{instance}_SQLServer";
        }

        private static string GetSanitizedInstanceName(string instance)
        {
            // Removes every underscore, so MY_INST becomes MYINST; running it twice changes
            // nothing.
            return instance.Replace("_", string.Empty);
        }
    }
}
