using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.Modals.SoftwareUpdateViewModels
{
    /// <summary>
    /// Progress of downloading a new collector version; the download updates Progress, Finished,
    /// Succeeded and StatusInfoMessage while the modal is shown.
    /// </summary>
    public class DownloadNewVersionViewModel : INotifyPropertyChanged
    {
        private double _progress;
        private bool _finished;
        private bool _succeeded;
        private string _statusInfoMessage;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Title { get; set; }
        public string ContinueButton { get; set; }
        public string CancelButton { get; set; }
        public ICommand Continue { get; set; }
        public ICommand Cancel { get; set; }

        public double Progress { get => _progress; set { _progress = value; OnPropertyChanged(); } }
        public bool Finished { get => _finished; set { _finished = value; OnPropertyChanged(); } }
        public bool Succeeded { get => _succeeded; set { _succeeded = value; OnPropertyChanged(); } }
        public string StatusInfoMessage { get => _statusInfoMessage; set { _statusInfoMessage = value; OnPropertyChanged(); } }

        private void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
