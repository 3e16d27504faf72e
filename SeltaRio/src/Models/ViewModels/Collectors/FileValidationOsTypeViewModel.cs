/*
 * The step that asks on which operating system the report files were made (Windows or Unix): its
 * texts, the two choices (exactly one selected, raised to the view when it changes) and the
 * navigation commands.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.Collectors
{
    public class FileValidationOsTypeViewModel : INotifyPropertyChanged
    {
        private bool _isWindowsSelected;
        private bool _isUnixSelected;

        public string ParagraphOne { get; set; }
        public string WindowsText { get; set; }
        public string UnixText { get; set; }
        public string NextButtonText { get; set; }
        public string BackButtonText { get; set; }
        public string CancelButtonText { get; set; }
        public bool CanGoBack { get; set; }

        public bool IsWindowsSelected
        {
            get { return _isWindowsSelected; }
            set
            {
                _isWindowsSelected = value;
                NotifyPropertyChanged();
            }
        }

        public bool IsUnixSelected
        {
            get { return _isUnixSelected; }
            set
            {
                _isUnixSelected = value;
                NotifyPropertyChanged();
            }
        }

        public ICommand WindowsButtonAction { get; set; }
        public ICommand UnixButtonAction { get; set; }
        public ICommand BackButtonAction { get; set; }
        public ICommand CancelButtonAction { get; set; }
        public ICommand NextButtonAction { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
