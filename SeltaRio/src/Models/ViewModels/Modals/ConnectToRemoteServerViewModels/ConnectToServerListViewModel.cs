using SeltaRio.Utility.CustomObjects;
using System.Windows.Input;
using SeltaRio.Controllers.Modals.Interfaces;

namespace SeltaRio.Models.ViewModels.Modals.ConnectToRemoteServerViewModels
{
    /// <summary>
    /// The progress window of the connections to an imported server list (older server flow V1):
    /// ConnectToServerListService fills it, and the engine's progress reaches Progress and Status.
    /// </summary>
    public class ConnectToServerListViewModel : NotifyPropertyBase, IConnectionViewModelModal
    {
        private int _progress;
        private string _status;
        private string _connectingText;

        public string CancelButtonText { get; set; }

        public ICommand CancelButtonAction { get; set; }

        public string ConnectingText
        {
            get { return _connectingText; }
            set
            {
                _connectingText = value;
                NotifyPropertyChanged();
            }
        }

        public int Progress
        {
            get { return _progress; }
            set
            {
                _progress = value;
                NotifyPropertyChanged();
            }
        }

        public string Status
        {
            get { return _status; }
            set
            {
                _status = value;
                NotifyPropertyChanged();
            }
        }
    }
}
