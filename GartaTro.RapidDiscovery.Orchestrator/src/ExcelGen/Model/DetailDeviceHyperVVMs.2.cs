/*
 * Represents one Hyper-V virtual machine row as an immutable value whose equality covers every
 * property. Identical rows collected more than once therefore collapse into one in hash-based sets
 * or Distinct. The class is also its own IEqualityComparer, and both comparer methods forward to
 * the instance overrides, so either way of comparing gives the same answer.
 */
using System;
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
        
        /// <summary>
        /// Leaves every string null and every number zero; because the properties are get-only,
        /// ordinary code cannot fill them in afterwards.
        /// </summary>
        public DetailDeviceHyperVVMs() { }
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

        // help to deal with multiple versions of the same server have non unique rows
        public override bool Equals(object obj)
        {
            // The as cast yields null for a null argument or any other type, so both cases return
            // false rather than throwing.
            DetailDeviceHyperVVMs secondObj = obj as DetailDeviceHyperVVMs;
            if (secondObj == null)
                return false;
            // Strings compare with ==, which is ordinal and case-sensitive, so hosts differing
            // only in letter case stay distinct rows; two null strings count as equal.
            return  Host == secondObj.Host && 
                    Cluster == secondObj.Cluster && 
                    Name == secondObj.Name &&
                    UUID == secondObj.UUID &&
                   OperatingSystem == secondObj.OperatingSystem &&
                   VCPUs == secondObj.VCPUs &&
                   VMem == secondObj.VMem &&
                   DiskSize == secondObj.DiskSize &&
                   DiskUsed == secondObj.DiskUsed &&
                   IsRunning == secondObj.IsRunning;

        }

        /// <summary>
        /// Calls Equals on x, so a null x throws a NullReferenceException, while a null y only
        /// yields false.
        /// </summary>
        public bool Equals(DetailDeviceHyperVVMs x, DetailDeviceHyperVVMs y)
        {
            return x.Equals(y);
        }

        public override int GetHashCode()
        {
            // Folds in each property by multiplying the running value and adding that property's
            // hash, over exactly the fields Equals compares, so equal objects always hash alike; a
            // null string contributes 0.
            int hashCode = -831481013;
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
