/*
 * Adds cancel button text and a command to the project-name step, and exposes ProjectName as a
 * value that reports each change, so a bound text box and any listener stay in step.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.Collectors.Workloads
{
    public class BoundProjectNameViewModel : ProjectNameViewModel, INotifyPropertyChanged
    {
        public string CancelButtonText { get; set; }
        public ICommand CancelButtonAction { get; set; }
        /// <summary>
        /// Every assignment raises PropertyChanged with "ProjectName", even when the new value
        /// equals the old one.
        /// </summary>
        public string ProjectName
        {
            get => _projectName;
            set
            {
                _projectName = value;
                OnPropertyChanged();
            }
        }

        private string _projectName;
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
