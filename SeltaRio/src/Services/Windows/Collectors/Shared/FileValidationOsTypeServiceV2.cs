/*
 * Builds the view model for choosing Windows or Unix, with Windows preselected and Back enabled.
 * The two option buttons keep exactly one flag set. Next passes whether Unix is selected to the
 * controller, Back returns to the previous step, and Cancel resets the collector process.
 */
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.Enums;
using DotNetPLog;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Services.Windows.Collectors.Shared
{
    [ExcludeFromCodeCoverage]
    public class FileValidationOsTypeServiceV2 : BaseModalService
    {
        /// <summary>
        /// Receives GoNext and GoBack calls from the commands.
        /// </summary>
        FileValidationOsTypeControllerV2 _controller;

        public FileValidationOsTypeServiceV2(
            FileValidationOsTypeControllerV2 controller)
        {
            _controller = controller;
        }

        public FileValidationOsTypeViewModel GetViewModel()
        {
            var viewModel = new FileValidationOsTypeViewModel()
            {
                ParagraphOne = "Select your operating system",
                WindowsText = "Windows",
                UnixText = "Unix",
                NextButtonText = Strings.GetString(Strings.StringIndex.NextText),
                BackButtonText = Strings.GetString(Strings.StringIndex.BackText),
                CancelButtonText = Strings.GetString(Strings.StringIndex.CancelText),
                IsWindowsSelected = true,
                IsUnixSelected = false,
                CanGoBack = true
            };

            void cancel(object x)
            { AppRunner.ResetCollectorProcess(); }

            // Reads the flag at click time, so GoNext gets true only when Unix is the current
            // choice.
            void proceed(object x)
            { _controller.GoNext(viewModel.IsUnixSelected); }

            viewModel.WindowsButtonAction = new RelayCommand(
                x => ChangeSelected(viewModel, IsWindows: true));
            viewModel.UnixButtonAction = new RelayCommand(
                x => ChangeSelected(viewModel, IsWindows: false));
            viewModel.BackButtonAction = new RelayCommand(x => _controller.GoBack());
            viewModel.CancelButtonAction = new RelayCommand(x => cancel(x));
            viewModel.NextButtonAction = new RelayCommand(x => proceed(x));

            return viewModel;
        }

        /// <summary>
        /// Sets both flags on every click so that exactly one is true: choosing Unix gives Windows
        /// false and Unix true, and choosing Windows does the reverse.
        /// </summary>
        private void ChangeSelected(FileValidationOsTypeViewModel viewModel, bool IsWindows)
        {
            if (IsWindows)
            {
                viewModel.IsWindowsSelected = true;
                viewModel.IsUnixSelected = false;
                return;
            }

            viewModel.IsWindowsSelected = false;
            viewModel.IsUnixSelected = true;
        }
    }
}
