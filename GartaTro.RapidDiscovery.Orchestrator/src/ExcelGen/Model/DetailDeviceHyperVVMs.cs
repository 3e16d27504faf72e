/*
 * Captures one virtual machine found on a host: its cluster, name, UUID, guest operating system,
 * vCPU count, memory, disk size and use, and whether it is running. The record can't change after
 * construction and compares by value over all ten fields. It is also its own IEqualityComparer,
 * whose members forward to the Equals and GetHashCode overrides.
 */
using System.Collections.Generic;

namespace GartaTro.RapidDiscovery.Orchestrator.ExcelGen.Model
{
    public class DetailDeviceHyperVVMs : IEqualityComparer<DetailDeviceHyperVVMs>
    {
        public string Host { get; }
        public string Cluster { get; }
        public string Name { get; }
        public string UUID { get; }
        public string OperatingSystem { get; }
        public int VCPUs { get; }
        public long VMem { get; }
        public long DiskSize { get; }
        public long DiskUsed { get; }
        public bool IsRunning { get; }

        public DetailDeviceHyperVVMs()
        {
           
        }

        /// <summary>
        /// The parameter uUID fills UUID. All arguments are stored unchanged, so the units of vMem,
        /// diskSize and diskUsed are whatever the caller supplies.
        /// </summary>
        public DetailDeviceHyperVVMs(string host, string cluster, string name, string uUID, string operatingSystem, int vCPUs, long vMem, long diskSize, long diskUsed, bool isRunning)
        {
            Host = host;
            Cluster = cluster;
            Name = name;
            UUID = uUID;
            OperatingSystem = operatingSystem;
            VCPUs = vCPUs;
            VMem = vMem;
            DiskSize = diskSize;
            DiskUsed = diskUsed;
            IsRunning = isRunning;
        }

        /// <summary>
        /// IsRunning takes part, so the same virtual machine seen once running and once stopped
        /// gives two unequal records; UUID alone does not decide identity.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is DetailDeviceHyperVVMs src &&
                   Host == src.Host &&
                   Cluster == src.Cluster &&
                   Name == src.Name &&
                   UUID == src.UUID &&
                   OperatingSystem == src.OperatingSystem &&
                   VCPUs == src.VCPUs &&
                   VMem == src.VMem &&
                   DiskSize == src.DiskSize &&
                   DiskUsed == src.DiskUsed &&
                   IsRunning == src.IsRunning;
        }

        public bool Equals(DetailDeviceHyperVVMs x, DetailDeviceHyperVVMs y)
        {
            return x.Equals(y);
        }

        public override int GetHashCode()
        {
            // Starting from the seed, each field multiplies the total and adds its own hash; a
            // null Cluster adds zero, so a host outside any cluster still hashes without error.
            var hashCode = -831481013;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Host);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Cluster);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Name);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(UUID);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(OperatingSystem);
            hashCode = hashCode * -1521134295 + VCPUs.GetHashCode();
            hashCode = hashCode * -1521134295 + VMem.GetHashCode();
            hashCode = hashCode * -1521134295 + DiskSize.GetHashCode();
            hashCode = hashCode * -1521134295 + DiskUsed.GetHashCode();
            hashCode = hashCode * -1521134295 + IsRunning.GetHashCode();
            return hashCode;
        }

        public int GetHashCode(DetailDeviceHyperVVMs obj)
        {
            return obj.GetHashCode();
        }
    }
}
