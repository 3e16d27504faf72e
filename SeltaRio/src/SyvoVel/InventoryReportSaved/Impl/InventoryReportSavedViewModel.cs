/*
 * Drives the screen shown after an inventory report is saved. It fills the labels from the string
 * table and wires the Main Menu and Quit commands to clear the server's temporary data before
 * raising NextClicked or CancelClicked. The web-portal and file-path commands can never execute.
 * Only HeaderText and ParagraphOneText raise PropertyChanged; the other labels and commands are
 * set once during construction.
 */
using DotNetPLog;
using SeltaRio.Controls.Base;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels;
using SeltaRio.Utility.CustomObjects;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SeltaRio.SyvoVel.InventoryReportSaved.Impl
{
    public class InventoryReportSavedViewModel : IInventoryReportSavedViewModel
    {
            private readonly IInventoryReportSavedModel _model;
        
            private string _headerText;
            private string _paragraphOne;
        
        public InventoryReportSavedViewModel(IInventoryReportSavedModel model)
        {
            _model = model;
            Initialize();
        }

        public string HeaderText
        {
            get
            {
                return _headerText;
            }
            set
            {
                _headerText = value;
                // Raises the notification on every set, even when the value has not changed.
                NotifyPropertyChanged(nameof(HeaderText));
            }
        }

        public string ParagraphOneText
        {
            get
            {
                return _paragraphOne;
            }
            set
            {
                _paragraphOne = value;
                NotifyPropertyChanged(nameof(ParagraphOneText));
            }
        }

        public bool ContainFilePath { get; set; }
        public string QuitButtonText { get; set; }
        public string FilePathText { get; set; }
        public string ExcelPath { get; set; }
        public string GoToMainMenuButtonText { get; set; }
        public string GoToWebPortalButtonText { get; set; }
        public ButtonObject OpenExcelButton { get; set; }
        public ButtonObject LaunchWebPortalButton { get; set; }
        public ICommand GoToWebPortalButtonAction { get; set; }
        public ICommand GoToMainMenuButtonAction { get; set; }
        public ICommand QuitButtonAction { get; set; }
        public ICommand FilePathAction { get; set; }

        #region EventHandlers

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler BackClicked;
        public event EventHandler NextClicked;
        public event EventHandler CancelClicked;

        #endregion

        #region PublicMethods

        /// <summary>
        /// The screen has nothing to load when it is shown or hidden, so this returns an already
        /// completed task for the caller to await.
        /// </summary>
        public Task OnViewVisibilityChanged(IWizardPanelControl relatedView)
        {
            return Task.CompletedTask;
        }


        /// <summary>
        /// Dropping every subscriber lets the view and wizard be collected even if they never
        /// unsubscribed. Because the events are raised with ?.Invoke, raising one afterwards does
        /// nothing.
        /// </summary>
        public void Dispose()
        {
            BackClicked = null;
            CancelClicked = null;
            NextClicked = null;
            PropertyChanged = null;
        }
        #endregion

        private void Initialize()
        {
            // Labels must come first: InitializeLabels creates LaunchWebPortalButton, which the
            // last line of this method dereferences, so swapping the order throws a
            // NullReferenceException.
            InitializeLabels();

            // Navigation waits for the temporary data to be cleared. If ResetSyvoVel throws
            // or its 30-second token cancels it, the exception escapes the command and NextClicked
            // is not raised.
            GoToMainMenuButtonAction = new AsyncCommand(async () =>
            {
                await _model.ResetSyvoVel();
                NextClicked?.Invoke(this, EventArgs.Empty);
            });

            // Quitting also clears the server's temporary data first, so CancelClicked fires only
            // after that clear has completed.
            QuitButtonAction = new AsyncCommand(async () =>
            {
                await _model.ResetSyvoVel();
                CancelClicked?.Invoke(this, EventArgs.Empty);
            });

            // RelayCommand takes the can-execute predicate first and the action second. The
            // predicate always returns false, so a bound button stays disabled and LaunchWebPortal
            // is never reached through this command.
            GoToWebPortalButtonAction = new RelayCommand(obj =>
            {
                return false;
            }, obj =>
            {
                _model.LaunchWebPortal();
            });

            // Same shape as above: the command can never execute and has no action.
            FilePathAction = new RelayCommand(obj =>
            {
                return false;
            }, obj =>
            {
                //nothing to do here
            });
            // Collapsed hides the portal button and frees its layout space, whatever the
            // GoToWebPortal command reports.
            LaunchWebPortalButton.Visibility.Value = Visibility.Collapsed;
        }

        private void InitializeLabels()
        {
            HeaderText = Strings.GetString(Strings.StringIndex.IR_S_HeaderText);
            QuitButtonText = Strings.GetString(Strings.StringIndex.GenericQuit);
            FilePathText = Strings.GetString(Strings.StringIndex.IR_Saved_Report_Path);
            GoToMainMenuButtonText = Strings.GetString(Strings.StringIndex.OP_S_GoToMainMenu);
            ParagraphOneText = string.Empty;
            GoToWebPortalButtonText = string.Empty;

            // Unlike RelayCommand above, ButtonObject takes the action first and the can-execute
            // predicate second. Both predicates here return false, so neither button is ever
            // enabled.
            OpenExcelButton = new ButtonObject(
               obj =>
               {
                   return;//Nothing to do here
               },
               obj =>
               {
                   return false;
               });

            LaunchWebPortalButton = new ButtonObject(
               obj =>
               {
                   return;//Nothing to do here
               },
               obj =>
               {
                   return false;
               });
        }

        /// <summary>
        /// CallerMemberName supplies the name only when the argument is omitted; the setters pass
        /// nameof, which gives the same string.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
