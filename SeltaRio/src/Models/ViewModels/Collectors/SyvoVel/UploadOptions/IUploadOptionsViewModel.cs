using System;
using System.Windows.Input;
using SeltaRio.Interfaces.Wizard;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.UploadOptions
{
    /// <summary>
    /// Wizard step choosing how run results are output.
    /// </summary>
    public interface IUploadOptionsViewModel : IWizardPanelViewModel, IDisposable
    {
        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        string Title { get; set; }
        
        string HeaderText { get; set; }
        string UseWebServiceLabel { get; set; }
        string UseWebServiceNotes { get; set; }
        string UploadLabel { get; set; }
        string UploadNotes { get; set; }
        string InventoryModeLabel { get; set; }
        string InventoryModeNotes { get; set; }
        string BackButtonText { get; set; }
        string CancelButtonText { get; set; }
        string NextButtonText { get; set; }

        /// <summary>
        /// Anonymize Data Toggle label.
        /// </summary>
        string AnonymizeLabel { get; set; }

        /// <summary>
        /// The option set for enabling anonymized data in Dossier and Server GUID's in reports.
        /// </summary>
        NotifyObject<bool> AnonymizeEnabled { get; set; }
        /// <summary>
        /// Hides the anonymize toggle when the option does not apply.
        /// </summary>
        bool IsAnonymizeVisible { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance can go back.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance can go back otherwise, <c>false</c>.
        /// </value>
        bool CanGoBack { get; set; }

        bool SyvoVelMode { get; set; }
        bool OfflineUploadMode { get; set; }
        /// <summary>
        /// Limits options when the collector is not registered.
        /// </summary>
        bool UnregisteredRestriction { get; set; }
        /// <summary>
        /// Output option picked on this step.
        /// </summary>
        NotifyObject<CollectorRunOutputOptions> RunOption { get; set; }

        /// <summary>
        /// Set while the step works, so buttons can be disabled.
        /// </summary>
        NotifyObject<bool> IsProcessing { get; set; }

        #region Button Commands

        /// <summary>
        /// Gets or sets the back button action.
        /// </summary>
        /// <value>
        /// The back button action.
        /// </value>
        ICommand BackButtonAction { get; set; }

        /// <summary>
        /// Gets or sets the cancel button action.
        /// </summary>
        /// <value>
        /// The cancel button action.
        /// </value>
        ICommand CancelButtonAction { get; set; }

        /// <summary>
        /// Gets or sets the next button action.
        /// </summary>
        /// <value>
        /// The next button action.
        /// </value>
        ICommand NextButtonAction { get; set; }

        #endregion Button Commands                      
    }
}
