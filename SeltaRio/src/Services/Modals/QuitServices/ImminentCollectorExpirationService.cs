/*
 * Builds the action-required modal shown when collector expiration is near, letting the user
 * either close or continue. Both buttons go through CloseModal, which stores the choice in the
 * controller's Continue property and hides the modal. The caller therefore reads the result from
 * the controller, not from the view model.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.QuitControllers;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Modals.QuitViewModels;
using SeltaRio.Services.Modals.Base;
using System;
using StringIndex = DotNetPLog.Strings.StringIndex;

namespace SeltaRio.Services.Modals.QuitServices
{
    public class ImminentCollectorExpirationService : BaseModalService
    {
        #region Variable(s)
        private ImminentCollectorExpirationController _controller;
        #endregion

        #region Constructor(s)
        public ImminentCollectorExpirationService(ImminentCollectorExpirationController controller)
        {
            _controller = controller;
        }
        #endregion

        public ImminentCollectorExpirationViewModel GetViewModel()
        {
            var closeAction = new Action<object>((x) =>
            {
                CloseModal(false);
            });

            var continueAction = new Action<object>((x) =>
            {
                CloseModal(true);
            });

            ImminentCollectorExpirationViewModel viewModel = new ImminentCollectorExpirationViewModel()
            {
                Title = Strings.GetString(StringIndex._365_Action_Required),
                Message = string.Format(Strings.GetString(StringIndex._364_desc_Imminent_collector_expirartion), Helper.MetaFileHelper.VersionNumber, Helper.MetaFileHelper.AppUrl + "/collector/download"),

                CloseButtonText = Strings.GetString(StringIndex._324_Close),
                Close = new RelayCommand(closeAction),

                Continue = new RelayCommand(continueAction),
                ContinueButtonText = Strings.GetString(StringIndex._325_Continue)
            };

            return viewModel;
        }

        private void CloseModal(bool continueApplication)
        {
            // Continue is set before HideModal, so the choice is already on the controller when
            // the modal is hidden.
            _controller.Continue = continueApplication;
            _controller.HideModal();
        }
    }
}
