/*
 * Bindable state of the wizard panel where the run output is chosen. It holds labels and notes for
 * each choice, flags that show, hide or restrict options, the selected run option, processing and
 * anonymize state, and the back, cancel and next commands. Being a wizard panel and IDisposable,
 * it is disposed by its creator.
 */
using System;
using System.Windows.Input;
using SeltaRio.Models.ViewModels;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Enums;

namespace SeltaRio.SyvoVel.UploadOptions
{
    public interface IUploadOptionsViewModel : IWizardPanelViewModel, IDisposable
    {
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
        string AnonymizeLabel { get; set; }
        bool IsAnonymizeVisible { get; set; }
        bool CanGoBack { get; set; }
        bool SyvoVelMode { get; set; }
        bool OfflineUploadMode { get; set; }
        bool UnregisteredRestriction { get; set; }
        /// <summary>
        /// RunOption wraps a CollectorRunOutputOptions value, which ranges from None (0) to
        /// InventoryMode (5). IsProcessing and AnonymizeEnabled use the same wrapper.
        /// </summary>
        NotifyObject<CollectorRunOutputOptions> RunOption { get; set; }
        NotifyObject<bool> IsProcessing { get; set; }
        NotifyObject<bool> AnonymizeEnabled { get; set; }
        ICommand BackButtonAction { get; set; }
        ICommand CancelButtonAction { get; set; }
        ICommand NextButtonAction { get; set; }
    }
}
