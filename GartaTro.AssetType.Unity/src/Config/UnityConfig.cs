namespace GartaTro.AssetType.Unity.Config
{
    /// <summary>
    /// Connection settings of a Unity array. Host may carry a port ("host:port"); the REST API is
    /// reached at https://{Host}/.
    /// </summary>
    public class UnityConfig
    {
        public string Host { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        public bool IgnoreServerCertificateErrors { get; set; }
        /// <summary>
        /// Redirects the login request follows (the same default as HttpClientHandler's).
        /// </summary>
        public int MaxAutomaticRedirections { get; set; } = 50;
        /// <summary>
        /// Pages are requested while the page number (from 1) is below this.
        /// </summary>
        public int MaxPage { get; set; } = 1000;
        /// <summary>
        /// Instances per page (per_page).
        /// </summary>
        public int MaxPageSize { get; set; } = 2000;
    }

    /// <summary>
    /// Options of the configAndPerformance gather; the archive range is the adaptor's
    /// SelectedStartTime/SelectedEndTime.
    /// </summary>
    public class UnityPerformanceOptions
    {
    }
}
