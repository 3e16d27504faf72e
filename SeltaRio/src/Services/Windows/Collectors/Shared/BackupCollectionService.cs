/*
 * Builds the view model for the step that saves a package or backup file, choosing text and
 * buttons by progress status. NotStarted gives a create-package layout with a visible Back button.
 * Any other status gives a run-now layout with Skip and success or failure text. GetViewModel
 * stores the built model in _viewModel, which the browse, save and can-execute handlers read, so
 * it must run before those commands fire. Save ensures the extension, records the full path in
 * settings, then either adds package targets or starts a backup before advancing. Skip clears the
 * manifest and advances.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using DotNetPLog;
using SeltaRio.Controllers.Collectors;
using SeltaRio.Controllers.Windows.Collectors;
using SeltaRio.Helper;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Helper;


namespace SeltaRio.Services.Windows.Collectors.Shared
{
    public class BackupCollectionService: BaseModalService
    {
        private readonly BackupCollectionController _controller;
        private BackupCollectionViewModel _viewModel;

        /// <summary>
        /// Singleton used to turn the current collection type into display text for the default
        /// file name.
        /// </summary>
        private CollectionTypeHelper CollectionTypeInstance => CollectionTypeHelper.Instance;

        public BackupCollectionService(BackupCollectionController controller)
        {
            _controller = controller;
        }

        public BackupCollectionViewModel GetViewModel(ProgressStatus status)
        {
            var viewModel = new BackupCollectionViewModel();

            // NotStarted selects the create-package layout. Every other status, Complete or not,
            // gets the run-now layout.
            if (status == ProgressStatus.NotStarted)
            {
                viewModel = (GetCreatePackageViewModel());
            }
            else
            {
                viewModel = (GetRunNowViewModel(status));
            }

            // Shared labels and commands are applied after the branch, so they hold for both
            // layouts.
            viewModel.Status = status;
            viewModel.BackupNameText = Strings.GetString(Strings.StringIndex.BackupNameText);
            viewModel.SaveBackupText = Strings.GetString(Strings.StringIndex.SaveBackupText);
            viewModel.BrowseButtonText = Strings.GetString(Strings.StringIndex.BrowseText);
            viewModel.LabelNoteText = Strings.GetString(Strings.StringIndex.BackingUpLabelNoteText);
            viewModel.NextButtonText = Strings.GetString(Strings.StringIndex.SaveText);

            // Reads the _viewModel field rather than the local. This works because the field is
            // assigned below, before any command can run.
            bool canProceed(object x)
            { return !string.IsNullOrEmpty(_viewModel.FileName) && !string.IsNullOrEmpty(_viewModel.FilePath); }

            void proceed(object x)
            { CreateFile(); }

            viewModel.NextButtonAction = new RelayCommand(canProceed, x => proceed(x));
            viewModel.BrowseButtonAction = new RelayCommand(x => BrowseForFolder());
            // A fixed size text, not computed from any data.
            viewModel.FileSizeValue = "3.2 GB";
            // The default name is the project name, an underscore, the display text of the
            // collection type and ".siokit", passed to SanitizeFileName with "_". For example,
            // project "Lab" with display text "Cloud" gives "Lab_Cloud.siokit".
            viewModel.FileName = SiokitHelper.SanitizeFileName($"{AppRunner.Settings.ProjectName}_{CollectionTypeInstance.MapEnumToDisplayString(AppRunner.Settings.CurrentCollectionType)}.siokit", "_");
            // The save folder starts as the application's base directory.
            viewModel.FilePath = AppDomain.CurrentDomain.BaseDirectory;

            _viewModel = viewModel;
            return viewModel;
        }

        /// <summary>
        /// Create-package layout: empty headings and a visible Back button that returns to the
        /// previous step.
        /// </summary>
        private BackupCollectionViewModel GetCreatePackageViewModel()
        {
            var viewModel = new BackupCollectionViewModel
            {
                SkipButtonText = "",
                HeaderText = "",
                ParagraphOneText ="Save your SIOKIT" ,
                ParagraphTwoText = "",
                ParagraphThreeText = ""
            };

            var backButton = new ButtonObject();
            backButton.SetCommand(x => _controller.GoBack(), null);
            backButton.Text = Strings.GetString(Strings.StringIndex.BackText);
            backButton.Visibility.Value = Visibility.Visible;
            viewModel.BackButton = backButton;

            return viewModel;
        }

        /// <summary>
        /// Run-now layout: Back is collapsed and Skip is available. Success text and icon appear
        /// only for Complete; any other status shows the failure text.
        /// </summary>
        private BackupCollectionViewModel GetRunNowViewModel(ProgressStatus status)
        {
            var viewModel = new BackupCollectionViewModel
            {
                LabelNoteText = Strings.GetString(Strings.StringIndex.BackingUpLabelNoteText),
                SkipButtonText = Strings.GetString(Strings.StringIndex.SkipText)
            };

            ButtonObject backButton = new ButtonObject();
            backButton.Visibility.Value = Visibility.Collapsed;
            viewModel.BackButton = backButton;


            void skip(object x)
            { Skip(); }

            viewModel.SkipButtonAction = new RelayCommand(skip);

            if (status == ProgressStatus.Complete)
            {
                viewModel.HeaderText = Strings.GetString(Strings.StringIndex.CompletedText);
                viewModel.ParagraphOneText = Strings.GetString(Strings.StringIndex.CreatePackageSuccessInstructionText);
                // The pack URI loads the icon embedded in the application assembly.
                viewModel.StatusIcon = new BitmapImage(
                    new Uri("pack://application:,,,/SeltaRio;component/Resources/SuccessIconSmall.png"));
            }
            else
            {
                viewModel.HeaderText = Strings.GetString(Strings.StringIndex.FailedText);
                viewModel.ParagraphOneText = Strings.GetString(Strings.StringIndex.BackupFailureText1);
                viewModel.ParagraphTwoText = Strings.GetString(Strings.StringIndex.BackupFailureText3);
                viewModel.ParagraphThreeText = Strings.GetString(Strings.StringIndex.BackupFailureText2);
                viewModel.StatusIcon = new BitmapImage(
                    new Uri("pack://application:,,,/SeltaRio;component/Resources/FailureIconSmall.png"));
            }

            return viewModel;
        }

        private void BrowseForFolder()
        {
            // The dialog opens at the current path. An empty result leaves the path as it was.
            string results = UtilityHelper.OpenFolderDialog(_viewModel.FilePath);
            if (!string.IsNullOrEmpty(results))
                ApplySelectedFolder(results);
        }

        private void ApplySelectedFolder(string path)
        {
            // A folder that does not exist shows an error and keeps the previous path.
            if (!Directory.Exists(path))
            {
                AppRunner.DisplayErrorMessage(
                    Strings.GetString(Strings.StringIndex.FileDoesNotExistTitle),
                    Strings.GetString(Strings.StringIndex.FileDoesNotExistMessage));
                return;
            }

            _viewModel.FilePath = path;
        }

        private void CreateFile()
        {
            // Appends the extension when it is missing, so "data" becomes "data.siokit" while
            // "data.siokit" is kept.
            if (!_viewModel.FileName.EndsWith(".siokit"))
                _viewModel.FileName += ".siokit";

            // The full output path is stored in settings before either branch runs.
            AppRunner.Settings.SIOKITName = Path.Combine(_viewModel.FilePath, _viewModel.FileName);
            // Before a run, adds the create-package targets and advances with the performance
            // flag. After a run, switches output to backup, calls BackupData and advances with
            // false.
            if (_viewModel.Status == ProgressStatus.NotStarted)
            {
                AppRunner.AddTargets(CollectorRunOutputOptions.CreatePackage);
                _controller.GoNext(AppRunner.Settings.WithPerformanceCollection);
            }
            else
            {
                AppRunner.Settings.OutputOption = CollectorRunOutputOptions.Backup;
                AppRunner.Settings.BackingUp = true;
                AppRunner.BackupData();
                _controller.GoNext(false);
            }
        }

        /// <summary>
        /// Skip clears the manifest, shows the other tabs and advances with true.
        /// </summary>
        private void Skip()
        {
            UtilityHelper.CleanManifest();
            AppRunner.ShowNonSelectedTabs();
            _controller.GoNext(true);
        }
    }
}
