/*
 * Reads SQL Server details for one named instance through WMI and maps them into configuration,
 * inventory and performance models. The SQL reader supplies advanced properties, services and
 * FILESTREAM settings. The machine reader supplies machine information and per-database sizes.
 * Performance reading is handed whole to the injected performance handler. The three public
 * readers share only the injected searchers, so they need no particular call order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Collector.Next;
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.Models;
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.SyvoVel.Interfaces;
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.WmiHelper;
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.WmiHelper.Models;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads.SyvoVel
{
    public class WmiCollectionHandler : IWmiCollectionHandler
    {
        private readonly IWMISearcher _cimV2Helper;
        private readonly IWMISearcher _sqlHelper;
        private readonly IPerformanceDataWmiHandler _performanceDataHandler;
        /// <summary>
        /// Enforce.NotNull checks every dependency before any field is assigned, so a handler is
        /// never built with only some readers set.
        /// </summary>
        public WmiCollectionHandler(IWMISearcher machineReader, IWMISearcher sqlReader, IPerformanceDataWmiHandler performanceDataHandlerWmi)
        {
            Enforce.NotNull(machineReader, nameof(machineReader));
            Enforce.NotNull(sqlReader, nameof(sqlReader));
            Enforce.NotNull(performanceDataHandlerWmi, nameof(performanceDataHandlerWmi));
            _cimV2Helper = machineReader;
            _sqlHelper = sqlReader;
            _performanceDataHandler = performanceDataHandlerWmi;
        }
        /// <summary>
        /// Runs its four WMI queries one after another, and fails as a whole if the instance has no
        /// matching MSSQLSERVER service. A missing FILESTREAM entry or missing machine information
        /// only leaves fields null.
        /// </summary>
        public async Task<SqlServerConfigurationModel> ReadSqlSummaryData(string instanceName)
        {
            var advancedProperties = (await _sqlHelper.QueryAsync<AdvancedProperties>()).ToList();
            var machineInfo = await _cimV2Helper.QueryFirstOrDefaultAsync<MachineInformation>();
            var currentService = await GetSqlServiceForInstance(instanceName);
            var fileStreamInfo = await GetFilestreamForInstance(instanceName);
            // Advanced properties come back for every instance, so they are narrowed here by a
            // case-insensitive match of Service against the requested instance name.
            var instanceProperties = advancedProperties.FindAll(t => t.Service.Equals(instanceName, StringComparison.OrdinalIgnoreCase)).ToList();
            
            // Each field takes the first filtered property with that name, or null if none exists.
            // Collation and IsClustered read Value while the others read StrValue. ProcessId and
            // ServiceStatus are always filled, because the service lookup throws rather than
            // return null.
            var response = new SqlServerConfigurationModel
            {
                Collation = instanceProperties.FirstOrDefault(t => t.Name.Equals("LANGUAGE", StringComparison.OrdinalIgnoreCase))?.Value,
                IsClustered = instanceProperties.FirstOrDefault(t => t.Name.Equals("CLUSTERED", StringComparison.OrdinalIgnoreCase))?.Value,
                InstanceDefaultDataPath = instanceProperties.FirstOrDefault(t => t.Name.Equals("DATAPATH", StringComparison.OrdinalIgnoreCase))?.StrValue,
                InstanceDefaultLogPath = instanceProperties.FirstOrDefault(t => t.Name.Equals("DUMPDIR", StringComparison.OrdinalIgnoreCase))?.StrValue,
                ProductVersion = instanceProperties.FirstOrDefault(t => t.Name.Equals("VERSION", StringComparison.OrdinalIgnoreCase))?.StrValue,
                Edition = instanceProperties.FirstOrDefault(t => t.Name.Equals("SKUNAME", StringComparison.OrdinalIgnoreCase))?.StrValue,
                NetBiosName = machineInfo?.ComputerNamePhysicalNetBIOS,
                ServerName = machineInfo?.ServerName,
                Instance = instanceName,
                ProcessId = currentService.ProcessId,
                MachineName = machineInfo?.MachineName,
                ServiceStatus = currentService.State,
                FilestreamConfiguredLevel = fileStreamInfo?.AccessLevel
            };

            return response;
        }
        
        private async Task<FileStream> GetFilestreamForInstance(string instanceName)
        {
            // Keeps only the text after the first '$': "HOST$INST" becomes "INST", "A$B$C" becomes
            // "B$C", and a name with no '$' is used whole.
            var simplifiedInstanceName = instanceName.Substring(instanceName.Contains("$") ? instanceName.IndexOf("$", StringComparison.Ordinal) + 1 : 0);            
            var streams = await _sqlHelper.QueryAsync<FileStream>();
            // A null query result or no matching InstanceName yields null, which leaves
            // FilestreamConfiguredLevel null in the summary.
            return streams?.FirstOrDefault(stream => stream.InstanceName.Equals(simplifiedInstanceName, StringComparison.OrdinalIgnoreCase));
        }
        
        private async Task<Services> GetSqlServiceForInstance(string instanceName)
        {
            // We are only interested in MSSQLSERVER service type.
            var currentService = await _sqlHelper.QueryAsync<Services>();
            // A service must match both the instance name (ignoring case) and the MSSQLSERVER
            // service type. The first such match wins.
            var services = currentService?.FirstOrDefault(svcs => svcs.Name.Equals(instanceName, StringComparison.OrdinalIgnoreCase) && svcs.Service == ServiceType.MSSQLSERVER);

            if (services == null)
            {
                throw new WorkloadsWmiConfigException(string.Format("Couldn't find the service for instance:{0} and serviceType:{1}",instanceName,ServiceType.MSSQLSERVER));
            }            
            return services;
        }

        /// <summary>
        /// Builds one inventory item per database reported for the instance, converting sizes from
        /// KB to MB.
        /// </summary>
        public async Task<SqlServerInventoryModel> ReadSqlInventoryData(string instanceName)
        {
            var items = new List<SqlServerInventoryItemModel>();
            // WmiQueryHelper builds the instance-specific query, and the result is read through
            // the machine reader rather than the SQL reader.
            var query = WmiQueryHelper.GetQueryForDatabasesClass(instanceName, true);
            var databases = await _cimV2Helper.QueryAsync<DatabasesPerformance>(query);
            // A null result and an empty list fail with different exception types, so callers can
            // tell a failed query from an instance with no databases.
            if (databases == null)
            {
                throw new InvalidOperationException($"WMI Engine returned null for sql server database list. Instance: {instanceName}");
            }

            var databaseList = databases.ToList();
            if (databaseList.Count == 0)
            {
                throw new WorkloadsWmiConfigException($"WMI reported no databases for {instanceName}.");
            }
            
            foreach (var database in databaseList)
            {
                // Sizes are divided as decimals, so fractions survive: 2048 KB gives 2 MB and 1536
                // KB gives 1.5 MB.
                items.Add(new SqlServerInventoryItemModel
                {
                    DatabaseFileSizeMb = Convert.ToDecimal(database.DataFilesSizeKB) / 1024,
                    DatabaseName = database.DatabaseName,
                    LogSizeMb = Convert.ToDecimal(database.LogFilesSizeKB) / 1024,
                    LogUsedMb = Convert.ToDecimal(database.LogFilesUsedSizeKB) / 1024
                });
            }

            return new SqlServerInventoryModel {InventoryItems = items};
        }

        public async Task<SqlServerWmiPerformanceModel> ReadSqlPerformanceData(string instanceName)
        {
            // The instance name is checked here before delegation, unlike the other two readers.
            Enforce.NotNullOrWhitespace(instanceName, nameof(instanceName));
            return await  _performanceDataHandler.HandlePerformanceDataWmi(instanceName);           
        }
    }
}
