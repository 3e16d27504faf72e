/*
 * Builds the view model for a step where the user picks Windows or Unix, and wires each of its
 * buttons to a command. The two option commands share one view model instance through
 * ChangeSelected, which keeps the two flags opposite. Next passes the Unix flag to the controller,
 * Back also goes through the controller, and Cancel resets the collector run. The controller
 * passed to the constructor must be usable before any button is pressed, because every command
 * except Cancel calls it.
 */
using DotNetPLog;
using SeltaRio.Controllers.Windows.Collectors;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Services.Windows.Collectors.Shared
{
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public class FileValidationOsTypeService : BaseModalService
    {
        /// <summary>
        /// Set once in the constructor, then read by the Back and Next commands each time they run.
        /// </summary>
        FileValidationOsTypeController _controller;
        
        public FileValidationOsTypeService(FileValidationOsTypeController controller)
        {
            _controller = controller;
        }

        public FileValidationOsTypeViewModel GetViewModel()
        {
            // Windows starts selected, so Next works before the user clicks either option.
            FileValidationOsTypeViewModel viewModel = new FileValidationOsTypeViewModel()
            {
                ParagraphOne = "Select your operating system",
                WindowsText = "Windows",
                UnixText = "Unix",
                NextButtonText = Strings.GetString(Strings.StringIndex.next),
                BackButtonText = Strings.GetString(Strings.StringIndex.back),
                CancelButtonText = Strings.GetString(Strings.StringIndex.cancel),
                IsWindowsSelected = true,
                IsUnixSelected = false,
                CanGoBack = false
            };
            // Both lambdas capture the viewModel variable, so pressing an option changes the same
            // instance this method returns to the view.
            viewModel.WindowsButtonAction = new RelayCommand(a => { ChangeSelected(viewModel:viewModel, IsWindows: true); });
            viewModel.UnixButtonAction = new RelayCommand(a => { ChangeSelected(viewModel: viewModel, IsWindows: false); });
            viewModel.BackButtonAction = new RelayCommand(a => {_controller.GoBack();});
            // Cancel does not use the controller. It resets the whole collector process with
            // CollectorRunOutputOptions.None.
            viewModel.CancelButtonAction = new RelayCommand(a => {AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None); });
            // Reads IsUnixSelected when the button is pressed, not when the command is built, so
            // the latest choice is passed on.
            viewModel.NextButtonAction = new RelayCommand(a => { _controller.GoNext(viewModel.IsUnixSelected); });
            return viewModel;
        }

        /// <summary>
        /// Always sets both flags together so exactly one option is selected at any time.
        /// </summary>
        void ChangeSelected(FileValidationOsTypeViewModel viewModel, bool IsWindows)
        {
            // For example, pressing Unix passes false, so IsWindowsSelected becomes false and
            // IsUnixSelected becomes true. A later Next then calls GoNext(true).
            if(IsWindows)
            {
                viewModel.IsWindowsSelected = true;
                viewModel.IsUnixSelected = false;
            }
            else
            {
                viewModel.IsWindowsSelected = false;
                viewModel.IsUnixSelected = true;
            }
        }
    }
}
