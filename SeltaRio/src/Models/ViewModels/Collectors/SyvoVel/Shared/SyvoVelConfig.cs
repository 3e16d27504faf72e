using System;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.Shared
{
    /// <summary>
    /// Holds the settings for one SyvoVel collection run; every member is a plain settable
    /// property with no checks.
    /// </summary>
    public class SyvoVelConfig
    {
        public CollectorRunOutputOptions UploadOption { get; set; }
        public bool Anonymize { get; set; }
        public string ProjectName { get; set; }
        public string SiokitFileName { get; set; }
        public string SiokitFilePath { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public TimeSpan CollectionSelectedDuration { get; set; }
        /// <summary>
        /// Defaults to 2 minutes in SyvoVelConfigModel, against a 10-minute poll timeout.
        /// </summary>
        public TimeSpan CollectionRunPollingPeriod { get; set; }
        public TimeSpan CollectionRunPollTimeout { get; set; }
        public bool LiveUploadConnectionInError { get; set; }
    }
}
