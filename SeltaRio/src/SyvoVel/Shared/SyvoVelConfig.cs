/*
 * A plain settings holder with no logic; the wizard steps read it and fill it through the shared
 * configuration model.
 */
using SeltaRio.Utility.Enums;
using System;

namespace SeltaRio.SyvoVel.Shared
{
    /// <summary>
    /// This model represents an instance of the configuration.
    /// </summary>
    public class SyvoVelConfig
    {
        /// <summary>
        /// When this is inventory mode, the connect dialog offers no store-credentials option for
        /// vCenter targets.
        /// </summary>
        public CollectorRunOutputOptions UploadOption { get; set; }

        public bool Anonymize { get; set; }

        public string CollectionRunName { get; set; }

        /// <summary>
        /// Set by the project-name step when Next is pressed, starting from the host name.
        /// </summary>
        public string ProjectName { get; set; }

        public string SiokitFileName { get; set; }

        public string SiokitFilePath { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public TimeSpan CollectionSelectedDuration { get; set; }

        public TimeSpan CollectionRunPollingPeriod { get; set; }

        public TimeSpan CollectionRunPollTimeout { get; set; }

        public bool LiveUploadConnectionInError { get; set; }

        public TimeSpan GuestVmCollectionPollingPeriod { get; set; }
    }
}
