/*
 * View model for an error dialog with OK, Help and Quit buttons. The constructor stores the runner
 * and message, then creates the buttons, sets their labels and binds their commands. OK raises
 * YesClicked. Quit raises CancelClicked. Help raises CancelClicked and then asks the app runner to
 * show the Help tab.
 */
using SeltaRio.Controls.Modals;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Enums;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.ErrorMessage.Impl
{
    public class ErrorMessageViewModel : IErrorMessageViewModel, IModalViewModel
    {
        private readonly Collectors.SyvoVel.Shared.IAppRunner _appRunner;

        public ErrorMessageViewModel(Collectors.SyvoVel.Shared.IAppRunner appRunner, string errorMessage)
        {
            _appRunner = appRunner;
            Error = errorMessage;
            Initialize();
        }

        public string Title { get; set; }
        
        public string Error { get; set; }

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

        public event EventHandler YesClicked;
        public event EventHandler NoClicked;
        public event EventHandler CancelClicked;

        public event PropertyChangedEventHandler PropertyChanged;

        public void Initialize()
        {
            // Buttons are created first because InitializeLabels writes their Text properties.
            PrimaryButton = new ButtonObject();
            HelpButton = new ButtonObject();
            QuitButton = new ButtonObject();
            
            InitializeLabels();

            PrimaryButton.SetCommand(execute =>
            {
                YesClicked?.Invoke(this, EventArgs.Empty);
            }, null);

            // Help is made visible and enabled explicitly, while OK and Quit keep whatever
            // defaults ButtonObject gives them.
            HelpButton.Visibility.Value = Visibility.Visible;
            HelpButton.IsDisabled.Value = false;
            HelpButton.SetCommand(execute =>
            {
                // CancelClicked is raised before the tab change, so handlers that close the dialog
                // run first and the Help tab is then shown without the dialog on top.
                CancelClicked?.Invoke(this, EventArgs.Empty);
                _appRunner.ChangeTab(MainMenuButtonTab.Help);
            }, null);

            QuitButton.SetCommand(execute =>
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
        /// Once the handlers are cleared, every button command still executes but raises nothing.
        /// Help still switches the tab.
        /// </summary>
        public void Dispose()
        {
            YesClicked = null;
            NoClicked = null;
            CancelClicked = null;
        }
    }
}
