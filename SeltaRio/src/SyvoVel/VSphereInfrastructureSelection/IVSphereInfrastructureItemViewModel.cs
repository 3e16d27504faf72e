/*
 * One selectable vSphere item, either a cluster or a datacenter according to TargetType. It raises
 * change notification so IsSelected can be bound.
 */
using System.ComponentModel;
using SeltaRio.Utility.Enums;

namespace SeltaRio.SyvoVel.VSphereInfrastructureSelection {
    public interface IVSphereInfrastructureItemViewModel : INotifyPropertyChanged {
        bool IsSelected { get; set; }
        string DisplayName { get; set; }
        string Id { get; set; }
        EvteToTargetType TargetType { get; set; }
    }
}
