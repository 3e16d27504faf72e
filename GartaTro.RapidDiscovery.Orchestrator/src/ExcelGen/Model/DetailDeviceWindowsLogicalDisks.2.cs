/*
 * Represents one logical disk of a Windows host as an immutable row whose equality spans all six
 * properties. It also implements IEqualityComparer for itself, with both comparer methods
 * forwarding to the instance overrides. Equal rows found in repeated collections of the same
 * server can thus be deduplicated either through default comparison or by passing an instance as
 * the comparer.
 */
using System.Collections.Generic;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model
{
    public class DetailDeviceWindowsLogicalDisks : IEqualityComparer<DetailDeviceWindowsLogicalDisks>
    {
        public string HostName { get; }
        public string OperatingSystem { get;  }
        public string LogicalDiskName { get;  }
        public string DeviceID { get; }
        /// <summary>
        /// Sizes are signed longs held as given; nothing here checks that free space is at most the
        /// size.
        /// </summary>
        public long SizeGB { get;  }
        public long FreeGB { get;  }

        public DetailDeviceWindowsLogicalDisks() { }
        public DetailDeviceWindowsLogicalDisks(string hostName, string operatingSystem, string logicalDiskName, string deviceID, long sizeGB, long freeGB)
        {
            HostName = hostName;
            OperatingSystem = operatingSystem;
            LogicalDiskName = logicalDiskName;
            DeviceID = deviceID;
            SizeGB = sizeGB;
            FreeGB = freeGB;
        }

        // help to deal with multiple versions of the same server have non unique rows
        public override bool Equals(object obj)
        {
            DetailDeviceWindowsLogicalDisks secondObj = obj as DetailDeviceWindowsLogicalDisks;
            if (secondObj == null)
                return false;
            // Free space is part of equality, so one disk read twice with different free space
            // gives two rows.
            return HostName == secondObj.HostName &&
                   OperatingSystem == secondObj.OperatingSystem &&
                   LogicalDiskName == secondObj.LogicalDiskName &&
                   DeviceID == secondObj.DeviceID &&
                   SizeGB == secondObj.SizeGB &&
                   FreeGB == secondObj.FreeGB;

        }

        /// <summary>
        /// Calls x.Equals(y): a null x throws, and a null y gives false.
        /// </summary>
        public bool Equals(DetailDeviceWindowsLogicalDisks x, DetailDeviceWindowsLogicalDisks y)
        {
            return x.Equals(y);
        }

        public override int GetHashCode()
        {
            // Hashes the same six properties Equals compares, with null strings contributing 0.
            int hashCode = 854006120;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(HostName);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(OperatingSystem);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(LogicalDiskName);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(DeviceID);
            hashCode = hashCode * -1521134295 + SizeGB.GetHashCode();
            hashCode = hashCode * -1521134295 + FreeGB.GetHashCode();
            return hashCode;
        }

        public int GetHashCode(DetailDeviceWindowsLogicalDisks obj)
        {
            return obj.GetHashCode();
        }
    }
}
