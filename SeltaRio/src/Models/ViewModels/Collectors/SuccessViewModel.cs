/*
 * Backs the final summary screen after a run: header and paragraph text, the output path, a
 * spreadsheet button, a web portal button, a warnings list and navigation commands. The
 * constructor creates both button objects, starts the portal button hidden and wires the portal
 * command to MetaFileHelper.LaunchWebPortal. Header, paragraph and run type raise change notices,
 * and setting FilePath recomputes ContainFilePath so the view can show or hide the path link.
 */
using SeltaRio.Models.Commands;
using SeltaRio.Helper;
using SeltaRio.Models.ViewModels.Collectors.New;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Enums;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.Collectors
{
    public class SuccessViewModel : INotifyPropertyChanged
    {
        #region Private variables
        private string _filePath;
        private string headerText;
        private string paragraphOne;
        private CollectorRunOutputOptions runType;
        #endregion

        #region Constructors
        public SuccessViewModel()
        {
            OpenExcelButton = new ButtonObject();
            // Starts collapsed; other code must change its Visibility value for the button to
            // appear.
            LaunchWebPortalButton = new ButtonObject() { Visibility = new NotifyObject<Visibility>() { Value = Visibility.Collapsed } };

            GoToWebPortalButtonAction = new RelayCommand(x => false, x =>
            {
                MetaFileHelper.LaunchWebPortal();
            });
        }
        #endregion

        #region Properties

        public string ExcelPath { get; set; }


        public ButtonObject OpenExcelButton { get; set; }

        public WarningsViewModel WarningViewModel { get; set; }


        public string HeaderText { get => headerText; set { headerText = value; NotifyPropertyChanged(nameof(HeaderText)); } }

        public string ParagraphOneText { get => paragraphOne; set { paragraphOne = value; NotifyPropertyChanged(nameof(ParagraphOneText)); } }


        public string GoToWebPortalButtonText { get; set; }

        public string GoToMainMenuButtonText { get; set; }

        public string QuitButtonText { get; set; }

        public string FilePathText { get; set; }

        public ICommand GoToWebPortalButtonAction { get; set; }
        public ICommand GoToMainMenuButtonAction { get; set; }

        public ICommand QuitButtonAction { get; set; }

        public ICommand FilePathAction { get; set; }

        public ButtonObject LaunchWebPortalButton { get; set; }

        /// <summary>
        /// Derives ContainFilePath from the new value: "C:\out\kit.zip" gives true, and null or ""
        /// gives false. The notice raised here is for ContainFilePath.
        /// </summary>
        public string FilePath
        {
            get
            {
                return _filePath;
            }
            set
            {
                _filePath = value;
                ContainFilePath = !string.IsNullOrEmpty(_filePath);
                NotifyPropertyChanged(nameof(ContainFilePath));
            }
        }

        /// <summary>
        /// Has a public setter, but every FilePath assignment recalculates it, so a value set here
        /// lasts only until the next path is assigned.
        /// </summary>
        public bool ContainFilePath { get; set; }

        public CollectorRunOutputOptions RunType { get => runType; set { runType = value; NotifyPropertyChanged(nameof(RunType)); } }

        #endregion
        #region INotifyPropertyChanged members
        
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
