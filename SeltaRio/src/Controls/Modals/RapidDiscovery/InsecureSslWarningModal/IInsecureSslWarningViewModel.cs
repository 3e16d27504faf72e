/*
 * View model for the insecure SSL warning: a title, a message and an observable list of device
 * rows, with Cancel, Continue and select-all commands.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;

namespace SeltaRio.Controls.Modals.RapidDiscovery.InsecureSslWarningModal
{
    public interface IInsecureSslWarningViewModel : IModalViewModel, INotifyPropertyChanged
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public ObservableCollection<InsecureSslWarningDeviceRow> Devices { get; set; }

        /// <summary>
        /// AllSelected, PartialSelected and NoneSelected each describe the row selection, and
        /// nothing in this contract keeps exactly one of them true.
        /// </summary>
        public bool AllSelected { get; set; }
        public bool PartialSelected { get; set; }
        public bool NoneSelected { get; set; }

        public ICommand Cancel { get; set; }
        public ICommand Continue { get; set; }
        public ICommand ToggleSelectAll { get; set; }

        /// <summary>
        /// Set by the Continue/Cancel commands; read by the window class to determine result.
        /// </summary>
        public bool UserConfirmed { get; set; }
    }
}
