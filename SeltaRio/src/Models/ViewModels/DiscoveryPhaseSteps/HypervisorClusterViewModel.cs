/*
 * Holds one hypervisor cluster's name, its virtual machine view models and a visibility flag that
 * a command flips. Only Visible raises PropertyChanged; Name and Machines are plain properties, so
 * a view bound to them is not told when they are replaced.
 */
using SeltaRio.Models.Commands;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.DiscoveryPhaseSteps
{
    public class HypervisorClusterViewModel : INotifyPropertyChanged
    {
        private bool _visible;

        public string Name { get; set; }

        public bool Visible
        {
            get { return _visible; }
            set
            {
                // The setter stores the value and notifies on every assignment, even when the
                // value is unchanged.
                _visible = value;
                NotifyPropertyChanged(nameof(Visible));
            }
        }

        public ObservableCollection<VirtualMachineViewModel> Machines { get; set; }

        #region Commands
        public ICommand HypervisorClusterVisibilityToggle { get; }
        #endregion

        public HypervisorClusterViewModel()
        {
            // The command ignores its parameter and flips Visible through the setter, so bound
            // views are notified.
            this.HypervisorClusterVisibilityToggle = new RelayCommand(obj => Visible = !Visible);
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
