/*
 * Plain settings object: a list of scan targets, each a protocol and an address, plus flags for
 * web service use, anonymizing, installed apps, inventory scanning and Kubernetes, and a scan
 * duration.
 */
using System;

namespace DotNetPLog
{
    public class ConfigFile
    {
        public TargetConfiguration[] Targets { get; set; }
        public bool UseWebService { get; set; }
        public bool Anonymize { get; set; }
        public bool IncludeInstalledApps { get; set; }
        public TimeSpan Duration { get; set; }
        public bool IsInventoryScan { get; set; }
        public bool IsInventoryOnly { get; set; }
        public bool IncludeKubernetes { get; set; }
        public class TargetConfiguration
        {
            public enum TargetProtocol
            {
                LOCAL,
                REMOTE_WINDOWS,
                REMOTE_UNIX,
                REMOTE_VCENTER,
            }
            public TargetProtocol Protocol { get; set; }
            /// <summary>
            /// Address is a free string for every protocol, so its format is not checked here.
            /// </summary>
            public string Address { get; set; }
        }
    }
}
