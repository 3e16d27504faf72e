/*
 * Holds one instance's summary as returned by the WMI handler's summary read: machine, server and
 * instance names, edition, version parts, collation, default paths, filestream level and service
 * status.
 */
namespace GartaTro.AssetType.SqlServer.Models
{
    public class SqlServerConfigurationModel
    {
        public string MachineName { get; set; }
        public string ServerName { get; set; }
        public string Instance { get; set; }
        /// <summary>
        /// Like every other property here, this is kept as a string, so flags, ids and version
        /// numbers are text and callers must parse them when needed.
        /// </summary>
        public string IsClustered { get; set; }
        public string NetBiosName { get; set; }
        public string Edition { get; set; }
        public string ProductVersion { get; set; }
        public string ProductMajorVersion { get; set; }
        public string ProductMinorVersion { get; set; }
        public string ProductBuild { get; set; }
        public string ProductBuildType { get; set; }
        public string ProductUpdateReference { get; set; }
        public string ProcessId { get; set; }
        public string Collation { get; set; }
        public string InstanceDefaultDataPath { get; set; }
        public string InstanceDefaultLogPath { get; set; }
        public string FilestreamConfiguredLevel { get; set; }
        public string ServiceStatus { get; set; }
    }
}
