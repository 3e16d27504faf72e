/*
 * Represents one Linux file system row per host and mount as an immutable value. Equality and
 * hashing cover every property, so repeated collections of the same server yield equal rows that
 * hash-based collections treat as one. The constructor normalizes the used percentage before it
 * takes part in comparisons. Unlike some sibling models it does not implement IEqualityComparer;
 * only the overrides carry its equality.
 */
using System;
using System.Collections.Generic;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model
{
    public class DetailDeviceLinuxFileSystems
    {
        public string HostName { get;  }
        public string OperatingSystemName { get;  }
        public string FileSystem { get;  }
        public string Type { get;  }
        /// <summary>
        /// Sizes are unsigned, so they cannot hold negative values; UsedPercent stays a string and
        /// is never parsed here.
        /// </summary>
        public ulong SizeGB { get;  }
        public ulong UsedGB { get;  }
        public ulong FreeGB { get;  }
        public string UsedPercent { get;  }
        public string Mount { get;  }
        public DetailDeviceLinuxFileSystems() { }
        public DetailDeviceLinuxFileSystems(string hostName, string operatingSystemName, string fileSystem, string type, ulong sizeGB, ulong usedGB, ulong freeGB, string usedPercent, string mount)
        {
            HostName = hostName;
            OperatingSystemName = operatingSystemName;
            FileSystem = fileSystem;
            Type = type;
            SizeGB = sizeGB;
            UsedGB = usedGB;
            FreeGB = freeGB;
            // A null, empty or whitespace-only percentage becomes "0", so a row built with "  "
            // and one built with "0" compare equal; any other text, such as "45%", is kept
            // exactly.
            UsedPercent = string.IsNullOrWhiteSpace(usedPercent) ? "0" : usedPercent;
            Mount = mount;
        }

        // help to deal with multiple versions of the same server have non unique rows
        public override bool Equals(object obj)
        {
            DetailDeviceLinuxFileSystems secondObj = obj as DetailDeviceLinuxFileSystems;
            if (secondObj == null)
                return false;
            // All nine properties must match, and strings compare ordinally and case-sensitively.
            return HostName == secondObj.HostName &&
                   OperatingSystemName == secondObj.OperatingSystemName &&
                   FileSystem == secondObj.FileSystem &&
                   Type == secondObj.Type &&
                   SizeGB == secondObj.SizeGB &&
                   UsedGB == secondObj.UsedGB &&
                   FreeGB == secondObj.FreeGB &&
                    UsedPercent == secondObj.UsedPercent &&
                   Mount == secondObj.Mount;

        }
        public override int GetHashCode()
        {
            // Combines the same nine properties that Equals compares, so equal rows always get the
            // same hash.
            int hashCode = -669207160;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(HostName);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(OperatingSystemName);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(FileSystem);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Type);
            hashCode = hashCode * -1521134295 + SizeGB.GetHashCode();
            hashCode = hashCode * -1521134295 + UsedGB.GetHashCode();
            hashCode = hashCode * -1521134295 + FreeGB.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(UsedPercent);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Mount);
            return hashCode;
        }
    }
}
