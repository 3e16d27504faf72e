/*
 * Models one Windows network adapter per host and IP address as a record that can't change after
 * construction and is also its own equality comparer. Equals compares all six fields and
 * GetHashCode folds the same six. The IEqualityComparer members only forward to these overrides,
 * so any instance can be handed to a hash-based collection or Distinct as the comparer.
 */
using System;
using System.Collections.Generic;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model
{
    public class DetailDeviceWindowsNetworkAdapters : IEqualityComparer<DetailDeviceWindowsNetworkAdapters>
    {
        public string HostName { get; }
        public string OperatingSystemName { get; }
        public string DeviceID { get; }
        public string Name { get; }
        public ulong Speed { get; }
        public string IpAddress { get; }

        /// <summary>
        /// The properties are get-only, so an object made here keeps null strings and a zero Speed
        /// for its whole life.
        /// </summary>
        public DetailDeviceWindowsNetworkAdapters()
        {

        }

        public DetailDeviceWindowsNetworkAdapters(string hostName, string operatingSystemName, string deviceId, string name, ulong speed, string ipAddress)
        {
            HostName = hostName;
            OperatingSystemName = operatingSystemName;
            DeviceID = deviceId;
            Name = name;
            Speed = speed;
            IpAddress = ipAddress;
        }

        public override bool Equals(object obj)
        {
            return obj is DetailDeviceWindowsNetworkAdapters src &&
                   HostName == src.HostName &&
                   OperatingSystemName == src.OperatingSystemName &&
                   DeviceID == src.DeviceID &&
                   Name == src.Name &&
                   Speed == src.Speed &&
                   IpAddress == src.IpAddress;
        }
        /// <summary>
        /// Forwards to the object override, so comparer equality and instance equality always give
        /// the same answer.
        /// </summary>
        public bool Equals(DetailDeviceWindowsNetworkAdapters x, DetailDeviceWindowsNetworkAdapters y)
        {
            return x.Equals(y);
        }

        public override int GetHashCode()
        {
            var hashCode = -1526327406;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(HostName);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(OperatingSystemName);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(DeviceID);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Name);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(IpAddress);
            // Speed is folded in last, though Equals checks it before IpAddress; the order changes
            // only the hash value, not its agreement with Equals.
            hashCode = hashCode * -1521134295 + Speed.GetHashCode();
            return hashCode;
        }

        public int GetHashCode(DetailDeviceWindowsNetworkAdapters obj)
        {
            return obj.GetHashCode();
        }
    }
}
