/*
 * One vSphere cluster row of the cluster selection window (server flow V1,
 * EvtetoClusterDescriptorsResultsService); ticking the row sets the descriptor's Selected flag,
 * which the engine reads back (written from its callers).
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using DotNetPLog;

namespace SeltaRio.Models.ViewModels.Entities
{
    public class EvteToClusterDescriptorViewModel : INotifyPropertyChanged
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

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
