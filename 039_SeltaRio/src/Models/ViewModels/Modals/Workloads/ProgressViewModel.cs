/*
 * The connection/validation progress window: title, message, how far the work is, the error it
 * ended with, and its cancel button.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Modals.Workloads
{
    public class ProgressViewModel : INotifyPropertyChanged
    {
        private double _progress;
        private Exception _error;

        public string Title { get; set; }
        public string Message { get; set; }
        public string CloseButtonText { get; set; }
        public ButtonObject CancelButton { get; set; }

        /// <summary>
        /// Percentage reported by the running work (0 to 100).
        /// </summary>
        public double Progress
        {
            get => _progress;
            set { _progress = value; NotifyPropertyChanged(); }
        }

        public Exception Error
        {
            get => _error;
            set { _error = value; NotifyPropertyChanged(); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
