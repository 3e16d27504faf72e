/*
 * Adds change notification for the project name on top of ProjectNameViewModel, along with the
 * cancel button's text and command, so a bound text box and the code that reads the name stay in
 * sync.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Collectors.Common
{
    public class BoundProjectNameViewModel : ProjectNameViewModel, INotifyPropertyChanged
    {
        private string _projectName;
        public string CancelButtonText { get; set; }
        public ICommand CancelButtonAction { get; set; }

        public string ProjectName
        {
            get { return _projectName; }
            set
            {
                // Raises PropertyChanged even when the new name equals the old one.
                _projectName = value;
                OnPropertyChanged("ProjectName");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
