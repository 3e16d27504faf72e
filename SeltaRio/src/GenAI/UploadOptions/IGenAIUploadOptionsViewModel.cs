/*
 * Panel for choosing what happens to a run's output. RunOption holds the choice as a
 * CollectorRunOutputOptions value, the web-service and upload options each have a label and notes,
 * and back, cancel and next commands move through the wizard.
 */
using SeltaRio.Models.ViewModels;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Enums;
using System.Windows.Input;

namespace SeltaRio.GenAI.UploadOptions
{
    public interface IGenAIUploadOptionsViewModel : IWizardPanelViewModel
    {        
        #region Labels
        public string Title { get; set; }
        public string SupportLinkText { get; set; }
        public string UseWebServiceLabel { get; set; }
        public string UseWebServiceNotes { get; set; }
        public string UploadLabel { get; set; }
        public string UploadNotes { get; set; }
        public string BackButtonText { get; set; }
        public string CancelButtonText { get; set; }
        public string NextButtonText { get; set; }
        /// <summary>
        /// A settable bool kept among the labels rather than tied to a command.
        /// </summary>
        public bool CanGoBack { get; set; }
        #endregion

        #region Command Values
        public NotifyObject<CollectorRunOutputOptions> RunOption { get; set; }
        #endregion

        #region Commands
        public NotifyObject<bool> IsProcessing { get; set; }        
        public ICommand BackButtonAction { get; set; }
        public ICommand CancelButtonAction { get; set; }
        public ICommand NextButtonAction { get; set; }
        #endregion       
    }
}
