/*
 * Reads the details of one SQL Server instance over WMI and turns them into summary, inventory and
 * performance models. Two searchers are injected: a machine-level one for host information and
 * per-database size counters, and a SQL-namespace one for advanced properties, services and
 * filestream settings. The summary joins instance-specific properties, host names, the running
 * service and the filestream level into one configuration model. The inventory converts
 * per-database kilobyte counters into megabytes. Performance reading is passed on to the injected
 * performance handler after the instance name is checked.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using GartaTro.AssetType.SqlServer.Models;
using GartaTro.AssetType.SqlServer.SyvoVel.Interfaces;
using GartaTro.AssetType.SqlServer.WmiHelper;
using GartaTro.AssetType.SqlServer.WmiHelper.Models;
using GartaTro.Collector.Common.Helper;

namespace GartaTro.AssetType.SqlServer.SyvoVel
{
    public class WmiCollectionHandler : IWmiCollectionHandler
    {
        /// <summary>
        /// Machine-level searcher, used for host information and for the per-database performance
        /// class queried in the inventory.
        /// </summary>
        private readonly IWMISearcher _cimV2Helper;
        /// <summary>
        /// SQL-namespace searcher, used for advanced properties, services and filestream entries.
        /// </summary>
        private readonly IWMISearcher _sqlHelper;
        private readonly IPerformanceDataWmiHandler _performanceDataHandler;

        public WmiCollectionHandler(IWMISearcher machineReader, IWMISearcher sqlReader, IPerformanceDataWmiHandler performanceDataHandlerWmi)
        {
            Enforce.NotNull(machineReader, "machineReader");
            Enforce.NotNull(sqlReader, "sqlReader");
            Enforce.NotNull(performanceDataHandlerWmi, "performanceDataHandlerWmi");

            _cimV2Helper = machineReader;
            _sqlHelper = sqlReader;
            _performanceDataHandler = performanceDataHandlerWmi;
        }

        public async Task<SqlServerConfigurationModel> ReadSqlSummaryData(string instanceName)
        {
            // Fetches advanced properties for every instance on the host; they are narrowed to the
            // requested instance further down.
            var advancedProperties = (await _sqlHelper.QueryAsync<AdvancedProperties>()).ToList();
            var machineInfo = await _cimV2Helper.QueryFirstOrDefaultAsync<MachineInformation>();

            // Throws WorkloadsWmiConfigException when no matching service exists, so the whole
            // summary fails instead of returning a partial model.
            var currentService = await GetSqlServiceForInstance(instanceName);
            var filestreamProperties = await GetFilestreamForInstance(instanceName);

            // The service name is compared without regard to case. Each model property below takes
            // the first entry with a given property name, or null when that name is absent.
            var selectedAdvancedProperties = advancedProperties.FindAll(t =>
                t.Service.Equals(value: instanceName, comparisonType: StringComparison.OrdinalIgnoreCase)).ToList();

            //these properties are specific to the instance so filter them based on the instance name
            return new SqlServerConfigurationModel
            {
                Collation = selectedAdvancedProperties.FirstOrDefault(t =>
                    t.Name.Equals("LANGUAGE", StringComparison.OrdinalIgnoreCase))?.Value,
                IsClustered = selectedAdvancedProperties.FirstOrDefault(t =>
                    t.Name.Equals("CLUSTERED", StringComparison.OrdinalIgnoreCase))?.Value,
                InstanceDefaultDataPath = selectedAdvancedProperties.FirstOrDefault(t =>
                    t.Name.Equals("DATAPATH", StringComparison.OrdinalIgnoreCase))?.StrValue,
                InstanceDefaultLogPath = selectedAdvancedProperties.FirstOrDefault(t =>
                    t.Name.Equals("DUMPDIR", StringComparison.OrdinalIgnoreCase))?.StrValue,
                ProductVersion = selectedAdvancedProperties.FirstOrDefault(t =>
                    t.Name.Equals("VERSION", StringComparison.OrdinalIgnoreCase))?.StrValue,
                Edition = selectedAdvancedProperties.FirstOrDefault(t =>
                    t.Name.Equals("SKUNAME", StringComparison.OrdinalIgnoreCase))?.StrValue,
                NetBiosName = machineInfo?.ComputerNamePhysicalNetBIOS,
                ServerName = machineInfo?.ServerName,
                Instance = instanceName,
                ProcessId = currentService.ProcessId,
                MachineName = machineInfo?.MachineName,
                ServiceStatus = currentService.State,
                FilestreamConfiguredLevel = filestreamProperties?.AccessLevel
            };
        }
        /// <summary>
        /// Finds the filestream entry for an instance, or null when none matches; the summary then
        /// leaves FilestreamConfiguredLevel null.
        /// </summary>
        private async Task<FileStream> GetFilestreamForInstance(string instanceName)
        {
            // Keeps only the text after the first "$", so "ABC$DEF" becomes "DEF", while a name
            // without "$" is used whole.
            var simplifiedInstanceName = instanceName.Substring(startIndex: instanceName.Contains(value: "$") ? instanceName.IndexOf(value: "$") + 1 : 0);

            return (await _sqlHelper.QueryAsync<FileStream>())?.FirstOrDefault(stream =>
                stream.InstanceName.Equals(value: simplifiedInstanceName, comparisonType: StringComparison.OrdinalIgnoreCase));
        }

        private async Task<Services> GetSqlServiceForInstance(string instanceName)
        {
            var sqlServices = await _sqlHelper.QueryAsync<Services>();
            // A match needs both the instance name (compared without regard to case) and the
            // MSSQLSERVER service type. A null query result leads to the same exception as no
            // match.
            var currentService = sqlServices?.FirstOrDefault(svcs => svcs.Name.Equals(value: instanceName, comparisonType: StringComparison.OrdinalIgnoreCase) && svcs.Service == ServiceType.MSSQLSERVER);
            
            if (currentService == null)
            {
                throw new WorkloadsWmiConfigException(message: string.Format(format: "Couldn't find the service for instance:{0} and serviceType:{1}", arg0: instanceName, arg1: ServiceType.MSSQLSERVER));
            }

            return currentService;
        }

        public async Task<SqlServerInventoryModel> ReadSqlInventoryData(string instanceName)
        {
            var sqlServerInventoryItemList = new System.Collections.Generic.List<SqlServerInventoryItemModel>();
            // Builds the WMI query for this instance's database performance class. A null result
            // throws InvalidOperationException, and an empty result throws
            // WorkloadsWmiConfigException.
            var wmiResponse = await _cimV2Helper.QueryAsync<DatabasesPerformance>(WmiQueryHelper.GetQueryForDatabasesClass(instanceName, true));
            if (wmiResponse == null)
            {
                throw new System.InvalidOperationException(message: "WMI Engine returned null for sql server database list. Instance: " + instanceName);
            }
            var responseList = wmiResponse.ToList();
            if (responseList.Count == 0)
            {
                throw new WorkloadsWmiConfigException(message: "WMI reported no databases for " + instanceName + ".");
            }

            foreach (var databasesPerformance in responseList)
            {
                // Each kilobyte counter is divided by 1024 as a decimal, so fractions are kept;
                // 1536 KB becomes 1.5 MB and 2048 KB becomes 2 MB.
                sqlServerInventoryItemList.Add(new SqlServerInventoryItemModel
                    {
                        DatabaseFileSizeMb =
                            (Convert.ToDecimal(value: databasesPerformance.DataFilesSizeKB) / new decimal(value: 1024)),
                        DatabaseName = databasesPerformance.DatabaseName,
                        LogSizeMb = (Convert.ToDecimal(value: databasesPerformance.LogFilesSizeKB) / new decimal(value: 1024)),
                        LogUsedMb =
                            (Convert.ToDecimal(value: databasesPerformance.LogFilesUsedSizeKB) / new decimal(value: 1024))
                    }
                );
            }

            var sqlInventoryModel = new SqlServerInventoryModel
            {
                InventoryItems = sqlServerInventoryItemList
            };

            return sqlInventoryModel;
        }

        public async Task<SqlServerWmiPerformanceModel> ReadSqlPerformanceData(string instanceName)
        {
            // Rejects a null or whitespace instance name before any WMI work is passed on.
            Enforce.NotNullOrWhitespace(instanceName, "instanceName");
            return await _performanceDataHandler.HandlePerformanceDataWmi(instanceName);
        }
    }
}
