/*
 * Backs the error pop-up. The constructor stores the app runner and the message, then builds three
 * buttons. OK raises YesClicked, Quit raises CancelClicked, and Help raises CancelClicked and then
 * asks the app runner to switch to the Help tab. The title and button captions are fixed English
 * strings rather than string-table lookups.
 */
using SeltaRio.Controls.Modals;
using SeltaRio.SyvoVel.Shared;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Enums;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;

namespace SeltaRio.SyvoVel.ErrorMessage.Impl
{
    public class ErrorMessageViewModel : IErrorMessageViewModel
    {
        private readonly IAppRunner _appRunner;

        public ErrorMessageViewModel(IAppRunner appRunner, string errorMessage)
        {
            _appRunner = appRunner;
            Error = errorMessage;
            Initialize();
        }

        public string Title { get; set; }
        public string Error { get; set; }

        #region ICommands

        public ButtonObject PrimaryButton { get; set; }
        public ButtonObject HelpButton { get; set; }
        public ButtonObject QuitButton { get; set; }
        public TextBoxObject TechDetails { get; set; }
        
        public NotifyObject<bool> ShowTechDetails { get; set; }
        public NotifyObject<string> TechDetailsDropDownTitle { get; set; }
        public NotifyObject<bool> TechDetailsIsExpanded { get; set; }
        public ButtonObject ExpandTechDetailsButton { get; set; }
        public ObservableCollection<string> MyList { get; set; }
        public NotifyObject<bool> ShowList { get; set; }
        public CheckBoxObject IgnoreFutureErrors { get; set; }
        public NotifyObject<bool> ShowIgnoreFutureErrors { get; set; }
        #endregion

        #region EventHandlers
        public event EventHandler YesClicked;
        public event EventHandler NoClicked;
        public event EventHandler CancelClicked;
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        /// <summary>
        /// All three buttons must exist before InitializeLabels writes their Text. The Help
        /// button's visibility and enabled state are set only after the labels.
        /// </summary>
        public void Initialize()
        {
            PrimaryButton = new ButtonObject();
            HelpButton = new ButtonObject();
            QuitButton = new ButtonObject();

            InitializeLabels();

            PrimaryButton.SetCommand(
                execute =>
                {
                    YesClicked?.Invoke(this, EventArgs.Empty);
                }, null);

            // Forces the Help button visible and enabled, whatever state a new ButtonObject starts
            // in.
            HelpButton.Visibility.Value = Visibility.Visible;
            HelpButton.IsDisabled.Value = false;

            HelpButton.SetCommand(
               execute =>
               {
                   // CancelClicked fires first, so its handlers run before the tab changes. The
                   // tab switch runs even when no handler is subscribed.
                   CancelClicked?.Invoke(this, EventArgs.Empty);
                   _appRunner.ChangeTab(MainMenuButtonTab.Help);
               }, null);

            QuitButton.SetCommand(
               execute =>
               {
                   CancelClicked?.Invoke(this, EventArgs.Empty);
               }, null);
        }

        private void InitializeLabels()
        {
            Title = "Error!";
            PrimaryButton.Text = "OK";
            HelpButton.Text = "Help";
            QuitButton.Text = "Quit";
        }

        /// <summary>
        /// Clears the Yes, No and Cancel subscribers; PropertyChanged subscribers are left in
        /// place.
        /// </summary>
        public void Dispose()
        {
            YesClicked = null;
            NoClicked = null;
            CancelClicked = null;
        }
    }
}
