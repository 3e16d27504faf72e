/*
 * Holds one mounted file system row from a Linux host, with its sizes as unsigned numbers and the
 * used share as text. The constructor turns a blank used percentage into "0", and the record can't
 * change afterwards. Equals and GetHashCode both read all nine fields.
 */
using System;
using System.Collections.Generic;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model
{
    public class DetailDeviceLinuxFileSystems
    {
        public string HostName { get; }
        public string OperatingSystemName { get; }
        public string FileSystem { get; }
        public string Type { get; }
        public ulong SizeKib { get; }
        public ulong UsedKib { get; }
        public ulong FreeKib { get; }
        public string UsedPercent { get; }
        public string Mount { get; } 

        public DetailDeviceLinuxFileSystems()
        {

        }

        /// <summary>
        /// UsedPercent is kept as text and never parsed into a number here.
        /// </summary>
        public DetailDeviceLinuxFileSystems(string hostName, string operatingSystemName, string fileSystem, string type, ulong sizeKib, ulong usedkib, ulong freeKib, string usedPercent, string mount)
        {
            HostName = hostName;
            OperatingSystemName = operatingSystemName;
            FileSystem = fileSystem;
            Type = type;
            SizeKib = sizeKib;
            UsedKib = usedkib;
            FreeKib = freeKib;
            // Null, empty or whitespace-only input becomes "0": passing " " stores "0", while
            // "12%" is stored as is. Because this runs before any comparison, a row built with
            // null and one built with "0" compare equal.
            UsedPercent = string.IsNullOrWhiteSpace(usedPercent) ? "0" : usedPercent;
            Mount = mount;
        }

        /// <summary>
        /// Strings must match exactly, so a mount point that differs only by letter case yields a
        /// distinct record.
        /// </summary>
        public override bool Equals(object obj)
        {
            var storage = obj as DetailDeviceLinuxFileSystems;
            return storage != null &&
                   HostName == storage.HostName &&
                   OperatingSystemName == storage.OperatingSystemName &&
                   FileSystem == storage.FileSystem &&
                   Type == storage.Type &&
                   SizeKib == storage.SizeKib &&
                   UsedKib == storage.UsedKib &&
                   FreeKib == storage.FreeKib &&
                   UsedPercent == storage.UsedPercent &&
                   Mount == storage.Mount;
        }

        public override int GetHashCode()
        {
            // A null string field adds zero to the hash; UsedPercent is null only in objects made
            // by the parameterless constructor.
            var hashCode = -669207160;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(HostName);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(OperatingSystemName);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(FileSystem);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Type);
            hashCode = hashCode * -1521134295 + SizeKib.GetHashCode();
            hashCode = hashCode * -1521134295 + UsedKib.GetHashCode();
            hashCode = hashCode * -1521134295 + FreeKib.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(UsedPercent);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Mount);
            return hashCode;
        }
    }
}
