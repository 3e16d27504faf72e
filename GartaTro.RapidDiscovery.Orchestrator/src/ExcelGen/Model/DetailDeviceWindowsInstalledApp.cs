/*
 * Lists one installed application per Windows host and operating system, as a record that can't
 * change after construction, compared by value over host, operating system, application name and
 * version. Equals and GetHashCode cover the same four strings, so hash-based collections can find
 * duplicate entries for one host.
 */
using System;
using System.Collections.Generic;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model
{
    public class DetailDeviceWindowsInstalledApp
    {
        public string HostName { get; }

        public string OperatingSystem { get; }

        public string Application { get; }

        public string Version { get; }

        public DetailDeviceWindowsInstalledApp()
        {

        }

        public DetailDeviceWindowsInstalledApp(string hostName, string operatingSystem, string application, string version)
        {
            HostName = hostName;
            OperatingSystem = operatingSystem;
            Application = application;
            Version = version;
        }

        /// <summary>
        /// Versions compare as strings, ordinally: "1.0" and "1.00" differ, so two entries for one
        /// application with such versions both remain.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is DetailDeviceWindowsInstalledApp src &&
                   HostName == src.HostName &&
                   OperatingSystem == src.OperatingSystem &&
                   Application == src.Application &&
                   Version == src.Version;
        }

        public override int GetHashCode()
        {
            var hashCode = 861593385;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(HostName);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(OperatingSystem);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Application);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Version);
            return hashCode;
        }
    }
}
