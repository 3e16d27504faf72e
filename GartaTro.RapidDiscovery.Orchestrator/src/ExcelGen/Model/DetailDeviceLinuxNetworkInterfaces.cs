/*
 * Stores one network interface seen on a Linux host as a record that can't change after
 * construction, compared by value over all five strings. Equals and GetHashCode read the same
 * fields, so equal objects always get equal hashes and hash-based collections can spot identical
 * rows as duplicates.
 */
using System.Collections.Generic;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model
{
    public class DetailDeviceLinuxNetworkInterfaces
    {
        public string HostName { get; }
        public string OperatingSystemName { get; }
        public string Interface { get; }
        public string Speed { get; }
        public string IpAddress { get; }

        public DetailDeviceLinuxNetworkInterfaces()
        {

        }

        /// <summary>
        /// Mind the argument order: ipAddress comes before speed, unlike the property order, so a
        /// call with the two swapped still compiles and files each value under the other property.
        /// </summary>
        public DetailDeviceLinuxNetworkInterfaces(string hostName, string operatingSystemName, string @interface, string ipAddress, string speed)
        {
            HostName = hostName;
            OperatingSystemName = operatingSystemName;
            Interface = @interface;
            Speed = speed;
            IpAddress = ipAddress;
        }

        /// <summary>
        /// The as cast yields null for any other type, which gives false; strings compare ordinally
        /// and case-sensitively, and two null strings count as equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var src = obj as DetailDeviceLinuxNetworkInterfaces;

            return src != null &&
                   HostName == src.HostName &&
                   OperatingSystemName == src.OperatingSystemName &&
                   Interface == src.Interface &&
                   Speed == src.Speed &&
                   IpAddress == src.IpAddress;
        }

        public override int GetHashCode()
        {
            var hashCode = -2044353666;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(HostName);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(OperatingSystemName);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Interface);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Speed);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(IpAddress);
            return hashCode;
        }
    }
}
