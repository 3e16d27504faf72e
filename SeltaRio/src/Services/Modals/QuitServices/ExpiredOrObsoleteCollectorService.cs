/*
 * Builds the modal telling the user the collector is expired or obsolete, with a fixed header, a
 * message and a single Close button that closes the modal through the controller. Unlike the other
 * services here, it keeps no view model field, so each GetViewModel call returns a new instance.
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
    public class ExpiredOrObsoleteCollectorService : BaseModalService
    {
        private ExpiredOrObsoleteCollectorController _modalController;

        public ExpiredOrObsoleteCollectorService(ExpiredOrObsoleteCollectorController modalController)
        {
            _modalController = modalController;
        }

        public ExpiredOrObsoleteCollectorViewModel GetViewModel()
        {
            // No choice is recorded, because closing is the only outcome this modal offers.
            var closeAction = new Action<object>((x) =>
            {
                _modalController.CloseModal();
            });

            var viewModel = new ExpiredOrObsoleteCollectorViewModel()
            {
                Title = Strings.GetString(StringIndex._237_Header_old_collector),
                Message = Strings.GetString(StringIndex._236_desc_old_collector),
                CloseButtonText = Strings.GetString(StringIndex._324_Close),
                Close = new RelayCommand(closeAction),
            };

            return viewModel;
        }
    }
}
