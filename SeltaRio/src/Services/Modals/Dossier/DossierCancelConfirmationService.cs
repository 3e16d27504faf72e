/*
 * Fills a dossier cancel-confirmation view model with its fixed title, paragraph and button texts.
 * It reuses the caller's view model when one is given. Only the No button gets a command here, and
 * that command closes the modal; the Yes button keeps whatever command the view model already
 * holds.
 */
using System.Windows;
using DotNetPLog;
using SeltaRio.Controllers.Modals.Dossier;
using SeltaRio.Models.ViewModels.Modals.Dossier;
using SeltaRio.Services.Modals.Base;

namespace SeltaRio.Services.Modals.Dossier
{
    public class DossierCancelConfirmationService : BaseModalService<DossierCancelConfirmationController, DossierCancelConfirmationViewModel>
    {
        public DossierCancelConfirmationService(DossierCancelConfirmationController controller)
        {
            _controller = controller;
        }

        public DossierCancelConfirmationViewModel GetViewModel(DossierCancelConfirmationViewModel viewModel)
        {
            _viewModel = viewModel;
            if(_viewModel == null)
                _viewModel = new DossierCancelConfirmationViewModel();

            _viewModel.Title = "Are you sure you want to cancel?";
            _viewModel.Paragraph = "Canceling will end the collector process without saving, and you will return to the home screen.";
            // Both YesButton and NoButton are dereferenced, so the view model, whether passed in
            // or new, must already hold both buttons.
            _viewModel.YesButton.Text = "Yes, cancel";
            _viewModel.NoButton.Text = Strings.GetString(Strings.StringIndex.UploadModal_Cancel_NoButton);
            _viewModel.NoButton.SetCommand(x => _controller.CloseModal());

            return _viewModel;
        }
    }
}
