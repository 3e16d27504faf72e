/*
 * Represents one network interface of a Linux host as an immutable value compared on all five of
 * its strings, so identical rows gathered from repeated collections count as duplicates in
 * hash-based collections.
 */
using System.Collections.Generic;
using System.Security.Policy;
using DocumentFormat.OpenXml.Drawing;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model
{
    public class DetailDeviceLinuxNetworkInterfaces
    {
        public string HostName { get; }
        public string OperatingSystemName { get; }
        public string Interface { get; }
        /// <summary>
        /// Speed is kept as raw text, so "1000" and "1000 " are different values for equality.
        /// </summary>
        public string Speed { get; }
        public string IpAddress { get; }
        public DetailDeviceLinuxNetworkInterfaces() { }
        /// <summary>
        /// The parameters take ipAddress before speed, the reverse of the property order, so
        /// positional callers must pass the address fourth.
        /// </summary>
        public DetailDeviceLinuxNetworkInterfaces(string hostName, string operatingSystemName, string @interface, string ipAddress, string speed)
        {
            HostName = hostName;
            OperatingSystemName = operatingSystemName;
            Interface = @interface;
            Speed = speed;
            IpAddress = ipAddress;
        }

        // help to deal with multiple versions of the same server have non unique rows
        public override bool Equals(object obj)
        {
            DetailDeviceLinuxNetworkInterfaces secondObj = obj as DetailDeviceLinuxNetworkInterfaces;
            if (secondObj == null)
                return false;
            // Each string compares ordinally and case-sensitively; a null argument or another type
            // has already returned false.
            return HostName == secondObj.HostName &&
                   OperatingSystemName == secondObj.OperatingSystemName &&
                   Interface == secondObj.Interface &&
                   Speed == secondObj.Speed &&
                    IpAddress == secondObj.IpAddress;

        }
        public override int GetHashCode()
        {
            // Hashes the same five properties Equals checks, with null strings counting as 0.
            int hashCode = -2044353666;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(HostName);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(OperatingSystemName);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Interface);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Speed);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(IpAddress);
            return hashCode;
        }
    }
}
