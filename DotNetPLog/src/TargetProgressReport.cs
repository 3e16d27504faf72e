/*
 * Carries one progress update for a target: the time remaining, the target and web service states,
 * and arrays of disk, server and network-interface performance.
 */
using System;
using DotNetPLog;

namespace DotNetPLog
{
    public class TargetProgressReport
    {
        public TargetProgressReport()
        {
        }

        public TimeSpan TimeRemaining { get; set; }

        public Target Target { get; set; }

        /// <summary>
        /// Starts as TARGET_CONNECTED, the zero member.
        /// </summary>
        public TargetStatus TargetStatus { get; set; }

        public WebServiceStatus WebServiceStatus { get; set; }

        public DiskPerformance[] DiskPerformances { get; set; }

        public ServerPerformance[] ServerPerformances { get; set; }

        public NetInterfacePerformance[] NetInterfacePerformances { get; set; }

    }
}
