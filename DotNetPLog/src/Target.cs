/*
 * Describes one target the engine connects to: its name, native handle, protocol and per-target
 * flags, with IsLegacyValdafen derived from Protocol alone.
 */
using System;
using DotNetPLog;

namespace DotNetPLog
{
    public class Target
    {
        public Target()
        {
        }

        public string Name { get; set; }

        /// <summary>
        /// Handle is IntPtr.Zero on a new Target until it is assigned.
        /// </summary>
        public IntPtr Handle { get; set; }

        public TargetProtocolType Protocol { get; set; }

        public bool IsLocalTarget { get; set; }

        public bool CaptureGuestVMPerformance { get; set; }

        public bool WasConnectionCancelledByUser { get; set; }

        /// <summary>
        /// True only for WMI, SSH, EvteTo, PDH and test targets; every storage and backup protocol
        /// gives false.
        /// </summary>
        public bool IsLegacyValdafen
        {
            // A new Target's Protocol is 0, which no TargetProtocolType member names, so this
            // returns false until Protocol is set.
            get
            {
                return Protocol == TargetProtocolType.TARGET_PDH ||
                    Protocol == TargetProtocolType.TARGET_SSH ||
                    Protocol == TargetProtocolType.TARGET_TEST ||
                    Protocol == TargetProtocolType.TARGET_EVTETO ||
                    Protocol == TargetProtocolType.TARGET_WMI;
            }
        }

    }
}
