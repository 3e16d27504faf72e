/*
 * Drives the step where the user names the output file and picks its folder before packaging. The
 * constructor fills fixed texts and defaults the folder to the application's base directory.
 * GetViewModel builds the default file name and wires the commands, and SetCollectorRunOverrides
 * then switches the name, texts and icon to spreadsheet form for inventory runs. Next validates
 * the choice and asks before overwriting an existing file. It then stores the file name, folder
 * and backup flag under the keys PackagingService.InitializePackaging reads.
 */
using DotNetPLog;
using SeltaRio.Models.ViewModels.Collectors.Workloads;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controllers.Windows.Interfaces;
using SeltaRio.Models.Commands;
using SeltaRio.Services.Windows.Collectors;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Helper;
using System;
using System.IO;
using System.Windows.Media.Imaging;
using static DotNetPLog.Strings;

namespace SeltaRio.Services.Collectors.Common
{
    public class SaveSIOKitService : IService<SaveSIOKitViewModel>
    {
        private readonly SaveSIOKitController _controller;
        private readonly Services.Collectors.State.IStateManager _stateManager;
        private SaveSIOKitViewModel _viewmodel;

        public SaveSIOKitService(SaveSIOKitController controller, Services.Collectors.State.IStateManager stateManager)
        {
            _controller = controller;
            _stateManager = stateManager;

            _viewmodel = new SaveSIOKitViewModel()
            {
                BackupNameText = Strings.GetString(StringIndex.PACK_AND_GO_APPLIANCE_BACKUP_NAME),
                BackButtonText = Strings.GetString(StringIndex.GLOBAL_BUTTON_BACK),
                SaveBackupText = Strings.GetString(StringIndex.PACK_AND_GO_SAVE_SIOKIT_LABEL),
                BrowseButtonText = Strings.GetString(StringIndex.PACK_AND_GO_SAVE_SIOKIT_LOCATION_BROWSE),
                SkipButtonText = Strings.GetString(StringIndex.PACK_AND_GO_SAVE_SIOKIT_LOCATION_SKIP),
                LabelNoteText = Strings.GetString(StringIndex.PACK_AND_GO_APPLIANCE_BACKUP_NAME_EXISTING),
                NextButtonText = Strings.GetString(StringIndex.PACK_AND_GO_CONTINUE_NEXT_BUTTON),
                HeaderText = Strings.GetString(StringIndex.PACK_AND_GO_STATUS_SUCCESS),
                ParagraphOneText = Strings.GetString(StringIndex.PACK_AND_GO_STATUS_SUCCESS_CONTENT),
                ParagraphTwoText = Strings.GetString(StringIndex.PACK_AND_GO_UPLOAD_NOW_CONTENT),
                StatusIcon = new BitmapImage(
                    new Uri(@"pack://application:,,,/SeltaRio;component/Resources/SuccessIconSmall.png")),
                IsBeingBackedUp = false,
                FileLocationPlaceholder = Strings.GetString(StringIndex.PACK_AND_GO_SAVE_SIOKIT_LOCATION_EMPTY),
                FilenamePlaceholder = Strings.GetString(StringIndex.PACK_AND_GO_APPLIANCE_BACKUP_NAME_EMPTY)
            };

            //Set the application base directory as default
            _viewmodel.FilePath = AppDomain.CurrentDomain.BaseDirectory;
        }

        public SaveSIOKitViewModel GetViewModel()
        {
            // The base name is the collection type's display string, prefixed by the stored
            // project name and an underscore when there is one. For example, project Lab1 with
            // display string X gives Lab1_X, which is then sanitized and has .siokit appended.
            string type = CollectionTypeHelper.Instance.MapEnumToDisplayString(AppRunner.Settings.CurrentCollectionType);
            var prefix = type;
            if (_stateManager.Contains<string>("ProjectName"))
            {
                prefix = _stateManager.Get<string>("ProjectName") + "_" + type;
            }

            // Rebuilt on every call, overwriting earlier edits and any inventory override, so
            // SetCollectorRunOverrides must run after this.
            _viewmodel.FileName = $"{SiokitHelper.SanitizeFileName(prefix)}.siokit";

            Action<object> BackBtnAction = (x) => { _controller.GoBack(); };
            _viewmodel.BackButtonAction = new RelayCommand(BackBtnAction);

            // Next acts on the view model held by the controller, not on this field.
            Action<object> NextBtnAction = (x) => { GoNext(_controller.ViewModel); };
            _viewmodel.NextButtonAction = new RelayCommand(NextBtnAction);

            Action<object> Cancel = (x) => { this.Cancel(); };
            _viewmodel.CancelButtonAction = new RelayCommand(Cancel);

            Action<object> Browse = (x) => BrowseForFolder();

            _viewmodel.BrowseButtonAction = new RelayCommand(Browse);

            Action<object> Skip = (x) => { this.Skip(); };
            _viewmodel.SkipButtonAction = new RelayCommand(Skip);

            return _viewmodel;
        }

        private void Cancel()
        {
            AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None);
        }

        private void BrowseForFolder()
        {
            // A null or empty result leaves the current folder as it was.
            var path = UtilityHelper.OpenFolderDialog(_viewmodel.FilePath);

            if (!String.IsNullOrEmpty(path))
            {
                ApplySelectedFolder(path);
            }
        }

        private void ApplySelectedFolder(string path)
        {
            // A folder that does not exist shows the generic error and keeps the previous path.
            if (!Directory.Exists(path))
            {
                AppRunner.DisplayErrorMessage(Strings.GetString(StringIndex.GLOBAL_GENERIC_ERROR_MESSAGE), Strings.GetString(StringIndex.PACK_AND_GO_ERROR_HEADER));
                return;
            }

            _viewmodel.FilePath = path;
        }

        public Boolean IsBackingUpUploaded()
        {
            // True only when the stored option is UploadNow. Backup, CreatePackage and
            // InventoryMode all give false.
            return _stateManager.Get<CollectorRunOutputOptions>("UploadOption").Equals(CollectorRunOutputOptions.UploadNow);
        }

        public void SetCollectorRunOverrides()
        {
            if (_stateManager.Get<CollectorRunOutputOptions>("UploadOption").Equals(CollectorRunOutputOptions.InventoryMode))
            {
                // Every .siokit in the name is replaced by an underscore-separated timestamp and
                // .xlsx. For example, Lab1_X.siokit becomes Lab1_X_ followed by year, month, day,
                // 24-hour hour, minute and second, then .xlsx. A name without .siokit is
                // unchanged, so a second call adds no further stamp.
                _viewmodel.FileName = _viewmodel.FileName.Replace(".siokit", DateTime.Now.ToString("_yyyy_MM_dd_HH_mm_ss") + ".xlsx");
                _viewmodel.HeaderText = Strings.GetString(StringIndex.PACK_AND_GO_STATUS_SUCCESS_INVENTORY);
                _viewmodel.NextButtonText = Strings.GetString(StringIndex.PACK_AND_GO_GENERATE_INVENTORY);
                // Sets Icon, leaving the StatusIcon from the constructor in place.
                _viewmodel.Icon = new BitmapImage(
                    new Uri(@"pack://application:,,,/SeltaRio;component/Resources/InventoryIcon.png"));
            }
        }

        void Skip()
        {
            // Skipping advances with true and records no file name, folder or backup flag in the
            // state.
            _controller.GoNext(true);
        }

        private void GoNext(SaveSIOKitViewModel viewModel)
        {
            //If the Path/FileName are invalid, show a messagebox
            if (!viewModel.IsValid())
            {
                // Invalid input keeps the user on this step with nothing stored.
                AppRunner.DisplayErrorMessage(Strings.GetString(StringIndex.GLOBAL_GENERIC_ERROR_MESSAGE), Strings.GetString(StringIndex.PACK_AND_GO_ERROR_HEADER));
                return;
            }

            //If the file exists, show a warning message
            if (File.Exists(Path.Combine(viewModel.FilePath, viewModel.FileName)) && !AppRunner.DisplayWarningMessage(Strings.GetString(StringIndex.PACK_AND_GO_OVERWRITE_EXISTING_FIlE), Strings.GetString(StringIndex.GLOBAL_WARNING_MESSAGE)))
            {
                // Declining the overwrite warning keeps the user here. A file that does not exist
                // yet skips the warning.
                return;
            }

            //Save to a state
            _stateManager.Add<string>("FileName", viewModel.FileName);
            _stateManager.Add<string>("FilePath", viewModel.FilePath);
            // In PackagingService this flag decides whether the uploaded manifest or the queued
            // entries are packaged, and whether Cancel resets the collector.
            _stateManager.Add<bool>("IsBeingBackedUp", viewModel.IsBeingBackedUp);

            // Advances with false, unlike Skip, and only after all three values are in the state.
            _controller.GoNext(false);
        }
    }
}
