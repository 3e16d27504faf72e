/*
 * Holds the text and commands for a wizard step that chooses how collector output is delivered.
 * The view reads the labels and notes for two choices, binds RunOption to the chosen
 * CollectorRunOutputOptions value, and calls the back, next and cancel commands it is given.
 */
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Enums;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.Collectors.Workloads
{
    public class OptionSelectionViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// RunOption is the only member here whose changes reach the view, through the wrapper's
        /// Value. Changing the plain string and command properties after binding raises no event.
        /// </summary>
        public NotifyObject<CollectorRunOutputOptions> RunOption { get; set; }
        public string UseWebServiceLabel { get; set; }
        public string UseWebServiceNotes { get; set; }
        public string UploadLabel { get; set; }
        public string UploadNotes { get; set; }
        public string HeaderText { get; set; }
        public string HintText { get; set; }
        public string BackButtonText { get; set; }
        public string NextButtonText { get; set; }
        public ICommand BackButtonAction { get; set; }
        public ICommand NextButtonAction { get; set; }
        public ICommand CancelButtonAction { get; set; }
        // The shared output-option step (UploadOptionsService, WelleVexOptionsSelectionService)
        // fills these: two or three options, each with its label, notes and enabled state.
        public string Title { get; set; }
        public string OptionOneLabel { get; set; }
        public string OptionOneNotes { get; set; }
        public string OptionTwoLabel { get; set; }
        public string OptionTwoNotes { get; set; }
        public string InventoryModeLabel { get; set; }
        public string InventoryModeNotes { get; set; }
        public bool CanGoBack { get; set; }
        public bool IsOptionOneEnabled { get; set; } = true;
        public bool IsOptionTwoEnabled { get; set; } = true;
        public bool IsOptionThreeEnabled { get; set; } = true;
        public System.Windows.Visibility IsOptionTwoVisible { get; set; }
        public System.Windows.Visibility IsOptionThreeVisible { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
