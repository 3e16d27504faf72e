/*
 * Models one hypervisor with its clusters, the machines outside any cluster, and two visibility
 * flags that toggle commands flip. The not-in-cluster flag is gated by Visible: its getter is true
 * only when both its own stored flag and Visible are true. Hiding the hypervisor therefore also
 * hides the not-in-cluster list without losing that list's own setting. Each setter notifies only
 * when its stored field actually changes.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using SeltaRio.Models.Commands;
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.DiscoveryPhaseSteps
{
    public class HypervisorViewModel : INotifyPropertyChanged
    {
        private bool _visible;
        private bool _notInClusterVisible;
        private bool _hasNotInCluster;

        public string Name { get; set; }
        public ObservableCollection<HypervisorClusterViewModel> Clusters { get; set; }
        public ObservableCollection<VirtualMachineViewModel> NotInCluster { get; set; }

        public bool Visible
        {
            get { return _visible; }
            set
            {
                if (value != _visible)
                {
                    _visible = value;
                    NotifyPropertyChanged(nameof(Visible));
                    // NotInClusterVisible is raised here because its getter depends on Visible.
                    // For example, with the stored flag true, Visible going false→true moves
                    // NotInClusterVisible from false to true even though its field did not change.
                    NotifyPropertyChanged(nameof(NotInClusterVisible));
                }
            }
        }

        public bool NotInClusterVisible
        {
            get { return _notInClusterVisible && Visible; }
            set
            {
                // The new value is compared with the stored field, not with the gated getter. With
                // Visible false and the field true, the getter returns false, so a toggle assigns
                // true, which matches the field, and nothing changes or is announced.
                if (value != _notInClusterVisible)
                {
                    _notInClusterVisible = value;
                    NotifyPropertyChanged(nameof(NotInClusterVisible));
                }
            }
        }
        /// <summary>
        /// HasNotInCluster is an independent flag set from outside; nothing in this class derives
        /// it from NotInCluster.
        /// </summary>
        public bool HasNotInCluster
        {
            get { return _hasNotInCluster; }
            set
            {
                if (value != _hasNotInCluster)
                {
                    _hasNotInCluster = value;
                    NotifyPropertyChanged(nameof(HasNotInCluster));
                }
            }
        }

        #region Commands
        public ICommand VisibilityToggle { get; }
        public ICommand NotInClusterVisibilityToggle { get; }
        #endregion

        public HypervisorViewModel()
        {
            this.VisibilityToggle = new RelayCommand(obj => Visible = !Visible);
            // This toggle reads the gated getter, so it behaves as described at the
            // NotInClusterVisible setter when Visible is false.
            this.NotInClusterVisibilityToggle = new RelayCommand(obj => NotInClusterVisible = !NotInClusterVisible);
        }
        
        #region NotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
