/*
 * One vSphere cluster row of the cluster selection window (server flow V1,
 * EvtetoClusterDescriptorsResultsService); ticking the row sets the descriptor's Selected flag,
 * which the engine reads back.
 */
using DotNetPLog;
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Entities
{
    public class EvteToClusterDescriptorViewModel : NotifyPropertyBase
    {
        public EvteToClusterDescriptorViewModel(EvtetoClusterDescriptor descriptor)
        {
            Descriptor = descriptor;
        }

        public EvtetoClusterDescriptor Descriptor { get; }

        public string DisplayName => string.IsNullOrEmpty(Descriptor.DatacenterName) ? Descriptor.ClusterName : Descriptor.DatacenterName + "/" + Descriptor.ClusterName;

        public string TargetType => Descriptor.MorType;

        public bool IsSelected
        {
            get { return Descriptor.Selected; }
            set
            {
                Descriptor.Selected = value;
                NotifyPropertyChanged();
            }
        }
    }
}
