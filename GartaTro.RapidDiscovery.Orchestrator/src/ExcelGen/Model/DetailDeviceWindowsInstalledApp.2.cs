/*
 * Represents one installed application on a Windows host as an immutable row compared on host,
 * operating system, application name and version. The same application listed in repeated
 * collections collapses to one entry in hash-based collections, while differing versions stay
 * separate.
 */
using System;
using System.Collections.Generic;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model
{
    public class DetailDeviceWindowsInstalledApp
    {
        public string HostName { get;  }
        public string OperatingSystem { get;  }
        public string Application { get;  }
        public string Version { get;  }
        public DetailDeviceWindowsInstalledApp() { }
        /// <summary>
        /// All four values are stored as given, with no trimming or null handling.
        /// </summary>
        public DetailDeviceWindowsInstalledApp(string hostName, string operatingSystem, string application, string version)
        {
            HostName = hostName;
            OperatingSystem = operatingSystem;
            Application = application;
            Version = version;
        }

        // help to deal with multiple versions of the same server have non unique rows
        public override bool Equals(object obj)
        {
            DetailDeviceWindowsInstalledApp secondObj = obj as DetailDeviceWindowsInstalledApp;
            if (secondObj == null)
                return false;
            // Comparison is ordinal and case-sensitive, so "App" and "app" are different
            // applications.
            return HostName == secondObj.HostName &&
                   OperatingSystem == secondObj.OperatingSystem &&
                   Application == secondObj.Application &&
                   Version == secondObj.Version;

        }
        public override int GetHashCode()
        {
            // Hashes the same four strings Equals compares, so equal rows share a hash.
            int hashCode = 861593385;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(HostName);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(OperatingSystem);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Application);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Version);
            return hashCode;
        }
    }
}
