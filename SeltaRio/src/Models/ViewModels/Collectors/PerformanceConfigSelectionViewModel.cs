/*
 * The data-collection-options step: configuration with performance, or configuration only, with
 * its texts and buttons.
 */
using System;
using System.Windows.Input;
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Collectors
{
    public class PerformanceConfigSelectionViewModel : NotifyPropertyBase
    {
        private bool _withPerformanceCollectionChecked = true;

        public string HeaderText { get; set; }
        public string ConfigPerformanceLabel { get; set; }
        public string ConfigPerformanceDescLabel { get; set; }
        public string ConfigOnlyLabel { get; set; }
        public string ConfigOnlyDescLabel { get; set; }
        public string BackButtonText { get; set; }
        public string CancelButtonText { get; set; }
        public string NextButtonText { get; set; }
        public bool CanGoBack { get; set; }

        /// <summary>
        /// True for configuration and performance, false for configuration only.
        /// </summary>
        public bool WithPerformanceCollectionChecked
        {
            get => _withPerformanceCollectionChecked;
            set { _withPerformanceCollectionChecked = value; NotifyPropertyChanged(); }
        }

        public Action<object> BackAction { get; set; }
        public ICommand BackButtonAction { get; set; }
        public ICommand CancelButtonAction { get; set; }
        public ICommand NextButtonAction { get; set; }
    }
}
