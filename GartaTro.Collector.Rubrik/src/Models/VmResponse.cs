/*
 * Collects virtual machine data for the VirtualMachines resource type in eight JSON lists covering
 * VM summaries and details, snapshot summaries and details, missed snapshots, snapshot mounts,
 * snapshot storage statistics and virtual disks. Every list starts empty, so GetTotalItems and
 * CollectEndpoints work on responses where some collectors filled nothing. GetTotalItems adds all
 * eight lengths, and CollectEndpoints registers each list under its property name, which becomes
 * part of the per-endpoint file name.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using GartaTro.Collector.Rubrik.Collectors;
using Newtonsoft.Json.Linq;

namespace GartaTro.Collector.Rubrik.Models
{
    [ExcludeFromCodeCoverage]
    public class VmResponse : CollectorResponseBase
    {
        public List<JObject> VirtualMachinesSummary { get; set; } = new List<JObject>();
        public List<JObject> VirtualMachinesDetail { get; set; } = new List<JObject>();
        public List<JObject> VirtualMachineSnapshotsSummary { get; set; } = new List<JObject>();
        public List<JObject> VirtualMachineSnapshotsDetail { get; set; } = new List<JObject>();
        public List<JObject> VirtualMachineMissedSnapshots { get; set; } = new List<JObject>();
        public List<JObject> VirtualMachineSnapshotMounts { get; set; } = new List<JObject>();
        public List<JObject> VirtualMachineSnapshotStorageStats { get; set; } = new List<JObject>();
        public List<JObject> VirtualMachineVirtualDisks { get; set; } = new List<JObject>();

        public VmResponse() : base(RubrikResourceType.VirtualMachines)
        {
        }

        public override int GetTotalItems()
        {
            // Every list counts in full, so 4 VMs with 4 detail rows, 20 snapshot summaries, 20
            // snapshot details and one virtual disk each give 4+4+20+20+4 = 52.
            return this.VirtualMachinesSummary.Count + this.VirtualMachinesDetail.Count +
                   this.VirtualMachineSnapshotsSummary.Count + this.VirtualMachineSnapshotsDetail.Count +
                   this.VirtualMachineMissedSnapshots.Count + this.VirtualMachineSnapshotMounts.Count +
                   this.VirtualMachineSnapshotStorageStats.Count + this.VirtualMachineVirtualDisks.Count;
        }

        public override void CollectEndpoints()
        {
            // Each key equals the property name, so renaming a property also renames its exported
            // file.
            this.EndpointsToSerialize.Add(nameof(VirtualMachinesSummary), this.VirtualMachinesSummary);
            this.EndpointsToSerialize.Add(nameof(VirtualMachinesDetail), this.VirtualMachinesDetail);
            this.EndpointsToSerialize.Add(nameof(VirtualMachineSnapshotsSummary), this.VirtualMachineSnapshotsSummary);
            this.EndpointsToSerialize.Add(nameof(VirtualMachineSnapshotsDetail), this.VirtualMachineSnapshotsDetail);
            this.EndpointsToSerialize.Add(nameof(VirtualMachineMissedSnapshots), this.VirtualMachineMissedSnapshots);
            this.EndpointsToSerialize.Add(nameof(VirtualMachineSnapshotMounts), this.VirtualMachineSnapshotMounts);
            this.EndpointsToSerialize.Add(nameof(VirtualMachineSnapshotStorageStats), this.VirtualMachineSnapshotStorageStats);
            this.EndpointsToSerialize.Add(nameof(VirtualMachineVirtualDisks), this.VirtualMachineVirtualDisks);
        }
    }
}
