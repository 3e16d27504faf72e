namespace GartaTro.Collector.Cohesity.Configurations
{
    /// <summary>
    /// Interface to define what config file should contain
    /// </summary>
    public interface IConfig
    {
        /// <summary>
        /// Used to turn on and off stacktrace in file log
        /// </summary>
        bool IsStackTraceEnabled { get; set; }

        /// <summary>
        /// IP address of cluster
        /// </summary>
        string ClusterIp { get; set; }

        /// <summary>
        /// Domain for User Name
        /// </summary>
        string Domain { get; set; }

        /// <summary>
        /// Cluster User Name
        /// </summary>
        string Username { get; set; }

        /// <summary>
        /// Password for User Name
        /// </summary>
        string Password { get; set; }

        /// <summary>
        /// Used for setting timeout
        /// </summary>
        int ConnectionTimeout { get; set; }
    }
}
