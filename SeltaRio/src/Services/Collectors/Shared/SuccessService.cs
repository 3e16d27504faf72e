/*
 * Builds the completion screen for upload, package, backup and inventory runs. Every variant
 * starts from the shared GetViewModel, which sets the run type and the quit, main-menu and
 * web-portal commands. Each public Get method then adds its own header and text and stores the
 * result in _viewModel. Package and backup screens also get an action that opens the folder
 * holding the saved file, and that action reads FilePath from _viewModel.
 */
using DotNetPLog;
using SeltaRio.Controllers.Windows.Collectors;
using SeltaRio.Helper;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.Enums;
using System;
using System.Diagnostics;
using System.IO;

namespace SeltaRio.Services.Collectors.Shared
{
    public class SuccessService : BaseModalService
    {
        private SuccessController _controller;
        private SuccessViewModel _viewModel;

        public SuccessService(SuccessController controller)
        {
            _controller = controller;
        }

        public SuccessViewModel GetUploadNowViewModel(CollectorRunOutputOptions output)
        {
            SuccessViewModel viewModel = GetViewModel(output);
            viewModel.HeaderText = Strings.GetString(Strings.StringIndex.CollectionCompleteHeaderForView);
            // The portal address from MetaFileHelper is inserted into the format placeholder of
            // the string.
            viewModel.ParagraphOneText = string.Format(Strings.GetString(Strings.StringIndex.TextDataSentInstructionWebPortal), MetaFileHelper.AppUrl);
            viewModel.GoToWebPortalButtonText = Strings.GetString(Strings.StringIndex.ButtonText_GoToWebPortal);
            _viewModel = viewModel;
            return viewModel;
        }

        public SuccessViewModel GetPackageViewModel()
        {
            SuccessViewModel viewModel = GetViewModel(CollectorRunOutputOptions.CreatePackage);
            viewModel.HeaderText = Strings.GetString(Strings.StringIndex.CreatedPackageComplete);
            viewModel.ParagraphOneText = Strings.GetString(Strings.StringIndex.TextCreatePackageFileInstructions);
            viewModel.FilePathAction = new RelayCommand(x => OpenFileLocation());
            _viewModel = viewModel;
            return viewModel;
        }

        public SuccessViewModel GetBackupViewModel()
        {
            SuccessViewModel viewModel = GetViewModel(CollectorRunOutputOptions.Backup);
            viewModel.HeaderText = Strings.GetString(Strings.StringIndex.BackupComplete);
            viewModel.ParagraphOneText = Strings.GetString(Strings.StringIndex.BackupCompleteDescription);
            viewModel.FilePathAction = new RelayCommand(x => OpenFileLocation());
            _viewModel = viewModel;
            return viewModel;
        }

        public SuccessViewModel GetInventoryViewModel()
        {
            // Inventory runs get no paragraph text and no file path action.
            var viewModel = GetViewModel(CollectorRunOutputOptions.InventoryMode);
            viewModel.HeaderText = Strings.GetString(Strings.StringIndex.InventoryComplete);
            _viewModel = viewModel;
            return viewModel;
        }

        private SuccessViewModel GetViewModel(CollectorRunOutputOptions output)
        {
            SuccessViewModel viewModel = new SuccessViewModel();
            viewModel.QuitButtonText = Strings.GetString(Strings.StringIndex.ButtonText_Quit);
            viewModel.FilePathText = Strings.GetString(Strings.StringIndex.TextSavedToLocation);
            viewModel.RunType = output;
            // Upload-kit runs label the main-menu button as going to upload now, and every other
            // run type uses the main-menu label.
            if (viewModel.RunType == CollectorRunOutputOptions.UploadKit)
                viewModel.GoToMainMenuButtonText = Strings.GetString(Strings.StringIndex.ButtonText_GoToUploadNow);
            else
                viewModel.GoToMainMenuButtonText = Strings.GetString(Strings.StringIndex.ButtonText_GoToMainMenu);
            // The web portal button is enabled only for UploadKit and UploadNow runs, so package,
            // backup and inventory screens keep it disabled.
            viewModel.GoToWebPortalButtonAction = new RelayCommand(x => viewModel.RunType == CollectorRunOutputOptions.UploadKit || viewModel.RunType == CollectorRunOutputOptions.UploadNow, (x) => MetaFileHelper.LaunchWebPortal());
            // The reset reads RunType from _viewModel, the most recently built screen, not from
            // this local instance.
            viewModel.GoToMainMenuButtonAction = new RelayCommand(x => AppRunner.ResetCollectorProcess(_viewModel.RunType, true, true));
            viewModel.QuitButtonAction = new RelayCommand(x => AppRunner.ShutdownApplication(ExitCodes.APP_CLOSED));
            return viewModel;
        }

        private void OpenFileLocation()
        {
            // Explorer is looked for in the Windows folder first and then under SysWOW64, and if
            // neither exists nothing is opened. The folder is passed rather than the file, so
            // C:\Out\pkg.zip opens C:\Out.
            string windowsRoot = Environment.GetFolderPath(Environment.SpecialFolder.Windows);

            string windowsExplorerPath = Path.Combine(windowsRoot, "explorer.exe");
            string x86WindowsExplorerPath = Path.Combine(windowsRoot, "SysWOW64", "explorer.exe");

            if (File.Exists(windowsExplorerPath))
            {
                Process.Start(windowsExplorerPath, Path.GetDirectoryName(_viewModel.FilePath));
            }
            else if (File.Exists(x86WindowsExplorerPath))
            {
                Process.Start(x86WindowsExplorerPath, Path.GetDirectoryName(_viewModel.FilePath));
            }
        }
    }
}
