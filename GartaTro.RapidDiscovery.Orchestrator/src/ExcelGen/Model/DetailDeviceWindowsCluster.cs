/*
 * Records that a Windows host belongs to a cluster, as a record that can't change after
 * construction, keyed by host, operating system, the cluster's fully qualified name and its short
 * name. It is also its own IEqualityComparer, whose members forward to the Equals and GetHashCode
 * overrides, so both routes give the same answers.
 */
using System.Collections.Generic;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model
{
    public class DetailDeviceWindowsCluster : IEqualityComparer<DetailDeviceWindowsCluster>
    {
        public string HostName { get; }
        public string OperatingSystemName { get; }
        public string ClusterFullyQualifiedDomainName { get; }
        public string ClusterName { get; }

        public DetailDeviceWindowsCluster()
        {

        }

        public DetailDeviceWindowsCluster(string hostName, string operatingSystemName, string clusterFullyQualifiedDomainName, string clusterName)
        {
            HostName = hostName;
            OperatingSystemName = operatingSystemName;
            ClusterFullyQualifiedDomainName = clusterFullyQualifiedDomainName;
            ClusterName = clusterName;
        }

        /// <summary>
        /// All four strings must match by ordinal, case-sensitive comparison, so the same host
        /// listed under two clusters yields two distinct records.
        /// </summary>
        public override bool Equals(object obj)
        {
            var cluster = obj as DetailDeviceWindowsCluster;
            return cluster != null &&
                   HostName == cluster.HostName &&
                   OperatingSystemName == cluster.OperatingSystemName &&
                   ClusterFullyQualifiedDomainName == cluster.ClusterFullyQualifiedDomainName &&
                   ClusterName == cluster.ClusterName;
        }
        public bool Equals(DetailDeviceWindowsCluster x, DetailDeviceWindowsCluster y)
        {
            return x.Equals(y);
        }
        public override int GetHashCode()
        {
            // Each step multiplies the running total and adds one field's hash, relying on
            // overflow wrapping around as it does in C#'s default unchecked context; a null string
            // adds zero.
            var hashCode = 1624029640;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(HostName);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(OperatingSystemName);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(ClusterFullyQualifiedDomainName);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(ClusterName);
            return hashCode;
        }

        public int GetHashCode(DetailDeviceWindowsCluster obj)
        {
            return obj.GetHashCode();
        }
    }
}
