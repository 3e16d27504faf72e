/*
 * The progress window shown while a connection or validation runs: title, message, the progress
 * reported so far (percent), the error that ended the work, and the cancel button. Progress and
 * Error change while the window is open, so they are raised to the view.
 */
using SeltaRio.Utility.CustomObjects;
using System;

namespace SeltaRio.Models.ViewModels.Modals.Workloads
{
    public class ProgressViewModel : NotifyPropertyBase
    {
        private double _progress;
        private Exception _error;

        public string Title { get; set; }
        public string Message { get; set; }
        public string CloseButtonText { get; set; }
        public ButtonObject CancelButton { get; set; }

        public double Progress
        {
            get { return _progress; }
            set
            {
                _progress = value;
                NotifyPropertyChanged();
            }
        }

        public Exception Error
        {
            get { return _error; }
            set
            {
                _error = value;
                NotifyPropertyChanged();
            }
        }
    }
}
