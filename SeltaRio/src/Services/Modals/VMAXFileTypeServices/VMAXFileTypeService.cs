/*
 * Asks the user, in a modal, to choose between the TTP and BTP options, and hands the choice back
 * as a nullable bool. GetViewModel builds the view model with no choice made. Continue passes the
 * current TTPSelected to Proceed and Cancel passes null, and Proceed stores the value and closes
 * the modal. GetFileType returns the stored value afterwards, so a null result marks a cancel.
 */
using SeltaRio.Controllers.Modals.VMAXFileTypeControllers;
using SeltaRio.Controls.Modals.VMAXFileTypeModals;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Modals.VMAXFileTypeViewModels;
using SeltaRio.Services.Modals.Base;
using DotNetPLog;

namespace SeltaRio.Services.Modals.VMAXFileTypeServices
{
    public class VMAXFileTypeService : BaseModalService
    {

        private VMAXFileTypeViewModel _viewModel;
        private VMAXFileTypeController _controller;
        private VMAXFileTypeModal _modal;

        public VMAXFileTypeService(VMAXFileTypeController controller, VMAXFileTypeModal modal)
        {
            _controller = controller;
            _modal = modal;
        }

        public VMAXFileTypeViewModel GetViewModel()
        {
            var viewModel = new VMAXFileTypeViewModel()
            {
                WarningMessage = Strings.GetString(Strings.StringIndex.IAC_WARNING),
                TTPLabel = Strings.GetString(Strings.StringIndex.TTP),
                BTPLabel = Strings.GetString(Strings.StringIndex.BTP),
                CancelButtonText = Strings.GetString(Strings.StringIndex.CANCEL),
                ContinueButtonText = Strings.GetString(Strings.StringIndex.CONTINUE),
                TTPSelected = null
            };

            viewModel.CancelButtonAction = new RelayCommand(x => Proceed(null));
            // Continue is enabled only once TTPSelected has a value, which leaves Cancel as the
            // path that stores null.
            viewModel.ContinueButtonAction = new RelayCommand(x => viewModel.TTPSelected.HasValue, x => Proceed(viewModel.TTPSelected));

            _viewModel = viewModel;
            return viewModel;
        }

        public bool? GetFileType()
        {
            // This reads _viewModel, so GetViewModel must have run before GetFileType is called.
            return _viewModel.TTPSelected;
        }

        private void Proceed(bool? ttpSelected)
        {
            _viewModel.TTPSelected = ttpSelected;
            _controller.CloseModal();
        }
    }
}
