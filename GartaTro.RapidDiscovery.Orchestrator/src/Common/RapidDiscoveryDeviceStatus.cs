/*
 * Records a scan status with its message and the UTC time the object was built; changing Status
 * afterwards does not move the timestamp.
 */
using System;

namespace GartaTro.RapidDiscovery.Orchestrator.Common
{
    public class RapidDiscoveryDeviceStatus
    {
        public RapidDiscoveryScanStatus Status { get; set; }
        public string StatusMessage { get; set; }

        public DateTime StatusTimeStamp { get; set; }

        /// <summary>
        /// Defaults to New; without a message, the text comes from RapidDiscoveryScanStatusHelper.
        /// </summary>
        public RapidDiscoveryDeviceStatus() : this(RapidDiscoveryScanStatus.New) { }
        public RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus status) : this(status, RapidDiscoveryScanStatusHelper.GetStatusText(status)) { }
        public RapidDiscoveryDeviceStatus(RapidDiscoveryScanStatus status, string statusMessage)
        {
            Status = status;
            StatusMessage = statusMessage;
            StatusTimeStamp = DateTime.UtcNow;
        }
    }
}
