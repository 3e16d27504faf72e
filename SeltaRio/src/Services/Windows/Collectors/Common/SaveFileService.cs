/*
 * Drives a save-file wizard page. GetViewModel builds the page once and caches it. Its buttons
 * browse for a folder, continue, go back or reset the collector. SetFileName must run after
 * GetViewModel: it reloads options from the state manager and fills the file name, title, next
 * label and icon. On Next, the input is validated and overwriting an existing file needs
 * confirmation. The chosen name, the folder and the upload-backup flag are then written to the
 * state manager before the controller advances.
 */
using SeltaRio.Controllers.Windows.Collectors.Common;
using SeltaRio.Models.Options;
using SeltaRio.Models.ViewModels.Collectors.Common;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Helper;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;

namespace SeltaRio.Services.Windows.Collectors.Common
{

    /// <summary>
    /// Direct access to this service is not supported, because it requires specific
    /// arguments made available via state manager dictionary entries.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class SaveFileService
    {
        /// <summary>
        /// _options starts as the constructor value and is replaced in SetFileName when the state
        /// manager holds a "SaveFileOptions" entry.
        /// </summary>
        private SaveFileController _controller;
        private IStateManager _stateManager;
        private SaveFileOptions _options;
        private SaveFileViewModel _viewModel;

        public SaveFileService(SaveFileController controller, IStateManager stateManager, SaveFileOptions options)
        {
            _controller = controller;
            _stateManager = stateManager;
            _options = options;
        }

        /// <summary>
        /// Returns the cached view model when one exists, so every caller shares one instance and
        /// the commands bound to it.
        /// </summary>
        public SaveFileViewModel GetViewModel()
        {
            if (_viewModel != null)
            {
                return _viewModel;
            }
            var vm = new SaveFileViewModel();

            vm.Title.Value = string.IsNullOrWhiteSpace(_options.Title)
                ? "Save your File"
                : _options.Title;

            vm.FileNameTitle = "File Name";
            vm.FileName = new TextBoxObject();

            vm.SaveToTitle = "Save file to";
            vm.SaveToTextBox = new TextBoxObject();
            // The default save folder is the directory of the entry assembly. If there is no entry
            // assembly, the executing assembly's location is used instead.
            var defaultFolder = Path.GetDirectoryName(Assembly.GetEntryAssembly()?.Location ?? Assembly.GetExecutingAssembly().Location);

            vm.SaveToTextBox.Content = defaultFolder;

            vm.Browse = new ButtonObject();
            vm.Browse.Text = "Browse";
            vm.Browse.Name = "BrowseSaveLocation";
            // The command lambdas capture vm, so browse and next act on this instance, which is
            // also the one cached in _viewModel.
            vm.Browse.SetCommand(
                x =>
                {
                    BrowsePath(vm);
                });

            vm.Next = new ButtonObject();
            vm.Next.Text = "Next";
            vm.Next.Name = "SaveFileNext";
            vm.Next.SetCommand(
                x =>
                {
                    GoNext(vm);
                });

            vm.Back = new ButtonObject();
            vm.Back.Text = "Back";
            vm.Back.Name = "SaveFileBack";
            vm.Back.SetCommand(
                x =>
                {
                    _controller.GoBack();
                });

            vm.Cancel = new ButtonObject();
            vm.Cancel.Text = "Cancel";
            vm.Cancel.Name = "SaveFileCancel";
            vm.Cancel.SetCommand(
                x =>
                {
                    // Cancel does not go back through the controller; it resets the whole
                    // collector process.
                    AppRunner.ResetCollectorProcess();
                });

            _viewModel = vm;
            return vm;
        }

        private void BrowsePath(SaveFileViewModel vm)
        {
            // If the dialog returns an empty path or a folder that does not exist, the current
            // save location is kept.
            var path = UtilityHelper.OpenFolderDialog("");
            if (string.IsNullOrWhiteSpace(path) || !Directory.Exists(path))
            {
                return;
            }

            vm.SaveToTextBox.Content = path;
        }

        public void SetFileName()
        {
            // SetFileName dereferences _viewModel, so GetViewModel must have run first; options
            // stored in the state manager take precedence over the constructor options.
            if (_stateManager.Contains<SaveFileOptions>("SaveFileOptions"))
            {
                _options = _stateManager.Get<SaveFileOptions>("SaveFileOptions");
            }

            // The file name is derived from the options' base name and the folder currently in the
            // save-to box, so it depends on the folder chosen before this call.
            _viewModel.FileName.Content = SiokitHelper.GetUniqueFileName(_options.FileName, _viewModel.SaveToTextBox.Content);
            if (!string.IsNullOrWhiteSpace(_options.Title))
            {
                // An empty or whitespace title keeps whatever title is already on the page rather
                // than blanking it.
                _viewModel.Title.Value = _options.Title;
            }
            _viewModel.Next.Text = _options.NextButtonText;
            _viewModel.Icon.Value = _options.Icon;
        }

        public bool IsBackingUpUploaded()
        {
            // True only when the "UploadOption" entry equals UploadNow; any other output option
            // gives false.
            return _stateManager.Get<CollectorRunOutputOptions>("UploadOption") == CollectorRunOutputOptions.UploadNow;
        }

        private void GoNext(SaveFileViewModel viewModel)
        {
            // Invalid input shows the required-field error and stops, so nothing is written to the
            // state manager.
            if (!viewModel.IsValid())
            {
                AppRunner.DisplayErrorMessage(DotNetPLog.Strings.GetString(DotNetPLog.Strings.StringIndex.SAVEFILE_REQUIRED_FIELD_MISSING), DotNetPLog.Strings.GetString(DotNetPLog.Strings.StringIndex.SAVEFILE_REQUIRED_FIELD_MISSING_MESSAGE));
                return;
            }
            var path = Path.Combine(viewModel.SaveToTextBox.Content, viewModel.FileName.Content);
            // An existing file at the combined path needs the user to accept the warning.
            // Declining returns without storing anything or advancing.
            if (File.Exists(path))
            {
                if (!AppRunner.DisplayWarningMessage(DotNetPLog.Strings.GetString(DotNetPLog.Strings.StringIndex.SAVEFILE_OVERWRITE_WARNING), DotNetPLog.Strings.GetString(DotNetPLog.Strings.StringIndex.SAVEFILE_OVERWRITE_WARNING_MESSAGE)))
                {
                    return;
                }
            }

            // These three entries are what later steps read: the file name, the folder (stored as
            // "FilePath") and whether the output is also being uploaded.
            _stateManager.Add("FileName", viewModel.FileName.Content);
            _stateManager.Add("FilePath", viewModel.SaveToTextBox.Content);
            _stateManager.Add("IsBeingBackedUp", IsBackingUpUploaded());
            _controller.GoNext(false);
        }
    }
}
