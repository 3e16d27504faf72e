/*
 * Shared view models for collector steps. One is a run-option step with label and note strings,
 * three mode flags, a bindable run option and anonymise toggle, and back, cancel and next
 * commands. The other is a simple button model whose disabled state is a bindable wrapper.
 */
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.Collectors.Shared
{
    public class LivestreamOptionStepViewModel
    {
        public LivestreamOptionStepViewModel()
        {
            // OfflineUploadMode is the only flag that defaults to true. The other mode flags start
            // false, and RunOption and AnonymizeEnabled stay null until assigned.
            OfflineUploadMode = true;
        }

        public string HeaderText { get; set; }
        public string UseWebServiceLabel { get; set; }
        public string UseWebServiceNotes { get; set; }
        public string UploadLabel { get; set; }
        public string UploadNotes { get; set; }
        public string InventoryModeLabel { get; set; }
        public string InventoryModeNotes { get; set; }
        public string BackButtonText { get; set; }
        public string CancelButtonText { get; set; }
        public string NextButtonText { get; set; }
        public string AnonymizeLabel { get; set; }
        public NotifyObject<bool> AnonymizeEnabled { get; set; }
        public bool IsAnonymizeVisible { get; set; }
        public bool CanGoBack { get; set; }

        public bool SyvoVelMode { get; set; }
        public bool OfflineUploadMode { get; set; }
        public bool UnregisteredRestriction { get; set; }

        public NotifyObject<Utility.Enums.CollectorRunOutputOptions> RunOption { get; set; }

        public ICommand BackButtonAction { get; set; }
        public ICommand CancelButtonAction { get; set; }
        public ICommand NextButtonAction { get; set; }
    }

    public class ButtonObject
    {
        /// <summary>
        /// Delegates with false, so a button made this way starts enabled.
        /// </summary>
        public ButtonObject() : this(false)
        {
        }

        /// <summary>
        /// Both constructors end here, so IsDisabled is always created; Title and Command are left
        /// for the caller.
        /// </summary>
        public ButtonObject(bool disabled)
        {
            IsDisabled = new NotifyObject<bool> { Value = disabled };
        }

        public string Title { get; set; }
        public ICommand Command { get; set; }
        public NotifyObject<bool> IsDisabled { get; set; }
    }
}
