/*
 * Represents one Windows network adapter of a host as an immutable row, with equality and hashing
 * over all six properties so duplicate rows from repeated collections of the same server match.
 * The type also acts as its own IEqualityComparer, forwarding both methods to the overrides.
 */
using System;
using System.Collections.Generic;
using System.Security.Policy;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model
{
    public class DetailDeviceWindowsNetworkAdapters : IEqualityComparer<DetailDeviceWindowsNetworkAdapters>
    {
        public string HostName { get; }
        public string OperatingSystemName { get; }
        public string DeviceID { get; }
        public string Name { get; }
        /// <summary>
        /// Speed is an unsigned number here, while the Linux interface model keeps speed as text.
        /// </summary>
        public ulong Speed { get; }
        public string IpAddress { get; }
        public DetailDeviceWindowsNetworkAdapters() { }
        /// <summary>
        /// The parameter is spelled deviceId but fills DeviceID; the IP address comes last, after
        /// speed.
        /// </summary>
        public DetailDeviceWindowsNetworkAdapters(string hostName, string operatingSystemName, string deviceId, string name, ulong speed, string ipAddress)
        {
            HostName = hostName;
            OperatingSystemName = operatingSystemName;
            DeviceID = deviceId;
            Name = name;
            Speed = speed;
            IpAddress = ipAddress;
        }
        // help to deal with multiple versions of the same server have non unique rows
        public override bool Equals(object obj)
        {
            DetailDeviceWindowsNetworkAdapters secondObj = obj as DetailDeviceWindowsNetworkAdapters;
            if (secondObj == null)
                return false;
            // All six properties must match, with strings compared ordinally and case-sensitively.
            return HostName == secondObj.HostName &&
                   OperatingSystemName == secondObj.OperatingSystemName &&
                   DeviceID == secondObj.DeviceID &&
                   Name == secondObj.Name &&
                   Speed == secondObj.Speed &&
                    IpAddress == secondObj.IpAddress;

        }

        /// <summary>
        /// A null x throws because Equals is called on it; a null y returns false.
        /// </summary>
        public bool Equals(DetailDeviceWindowsNetworkAdapters x, DetailDeviceWindowsNetworkAdapters y)
        {
            return x.Equals(y);
        }

        public override int GetHashCode()
        {
            // IpAddress is hashed before Speed, the reverse of the Equals order; this changes the
            // hash value but not consistency, since the same six properties are covered.
            int hashCode = -1526327406;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(HostName);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(OperatingSystemName);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(DeviceID);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Name);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(IpAddress);
            hashCode = hashCode * -1521134295 + Speed.GetHashCode();
            return hashCode;
        }

        public int GetHashCode(DetailDeviceWindowsNetworkAdapters obj)
        {
            return obj.GetHashCode();
        }
    }
}
