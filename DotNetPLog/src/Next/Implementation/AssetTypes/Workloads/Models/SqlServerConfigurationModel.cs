/*
 * Carries one SQL Server instance's summary settings: host, server and instance names, edition and
 * version parts, collation, default data and log paths, filestream level and service status. Every
 * value is held as text, flags such as IsClustered included, so callers compare strings rather
 * than booleans.
 */
namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads.Models
{
    public class SqlServerConfigurationModel
    {
        public string MachineName { get; set; }

        public string ServerName { get; set; }

        public string Instance { get; set; }

        public string IsClustered { get; set; }

        public string NetBiosName { get; set; }

        public string Edition { get; set; }

        public string ProductVersion { get; set; }

        /// <summary>
        /// The version parts are stored apart from ProductVersion, and nothing here keeps them in
        /// step with it.
        /// </summary>
        public string ProductMajorVersion { get; set; }

        public string ProductMinorVersion { get; set; }

        public string ProductBuild { get; set; }

        public string ProductBuildType { get; set; }

        // This represents the kb update
        public string ProductUpdateReference { get; set; }

        // This id will change every time the instance is restarted 
        public string ProcessId { get; set; }

        public string Collation { get; set; }

        public string InstanceDefaultDataPath { get; set; }

        public string InstanceDefaultLogPath { get; set; }

        // This is the current status of filestream 
        public string FilestreamConfiguredLevel { get; set; }

        public string ServiceStatus { get; set; }
    }
}
