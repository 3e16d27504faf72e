/*
 * Builds the view model for a warning modal in the collector flow: localized warning text plus
 * three commands. Continue and Back move the held controller forward or back one step, while
 * Cancel bypasses the controller and resets the whole collector run. The controller passed to the
 * constructor is kept for the service's lifetime, and every navigation command calls into it. The
 * collection type passed to GetViewModel is not read.
 */
using DotNetPLog;
using SeltaRio.Controllers.Windows.Collectors;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Services.Collectors
{
    public class GenericWarningService : BaseModalService
    {
        private GenericWarningController _controller;

        public GenericWarningService(GenericWarningController controller)
        {
            _controller = controller;
        }

        /// <summary>
        /// A new view model is built on every call, and the commands in each one act on the same
        /// stored controller.
        /// </summary>
        public WarningViewModel GetViewModel(CollectionType type)
        {
            WarningViewModel viewModel = new WarningViewModel()
            {
                WarningIconText = Strings.GetString(Strings.StringIndex.WARNING),
                ParagraphOne = Strings.GetString(Strings.StringIndex.WARNING_DESCRIPTION_P1),
                ParagraphTwo = Strings.GetString(Strings.StringIndex.WARNING_DESCRIPTION_P2),
                ContinueText = Strings.GetString(Strings.StringIndex.CONTINUE),
                CancelText = Strings.GetString(Strings.StringIndex.CANCEL),
                BackText = Strings.GetString(Strings.StringIndex.BACK)
            };

            System.Action<object> executeContinue = (x) => ConnectToTarget();
            viewModel.ContinueAction = new RelayCommand(executeContinue);
            // Cancel does not go through the controller; it resets the collector process through
            // AppRunner and asks for no output.
            System.Action<object> executeCancel = (x) => AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None);
            viewModel.CancelAction = new RelayCommand(executeCancel);
            System.Action<object> executeBack = (x) => _controller.GoBack();
            viewModel.BackAction = new RelayCommand(executeBack);

            return viewModel;
        }

        private void ConnectToTarget()
        {
            _controller.GoNext();
        }
    }
}
