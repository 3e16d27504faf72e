/*
 * Shows a modal with an expiry message that includes the version number from MetaFileHelper, plus
 * Quit and Download buttons. Both buttons call CloseModal, which hides the modal and, for
 * Download, opens the software download dialog. It then sets IsClosing on the view model, and the
 * IsClosing method reads that value back.
 */
using SeltaRio.Controllers.Modals.QuitControllers;
using SeltaRio.Helper;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Modals.QuitViewModels;
using SeltaRio.Services.Modals.Base;
using DotNetPLog;

namespace SeltaRio.Services.Modals.QuitServices
{
    public class CollectorExpiredService : BaseModalService<CollectorExpiredController, CollectorExpiredViewModel>
    {
       
        public CollectorExpiredService(CollectorExpiredController controller)
        {
            _controller = controller;
        }

        public CollectorExpiredViewModel GetViewModel()
        {

            var viewModel = new CollectorExpiredViewModel()
            {
                Title = Strings.GetString(Strings.StringIndex.EXPIREDTITLE),
                Message = string.Format(Strings.GetString(Strings.StringIndex.EXPIREDMESSAGE), MetaFileHelper.VersionNumber),
                Close = new Utility.CustomObjects.ButtonObject()
                {
                    Title = Strings.GetString(Strings.StringIndex.QUIT)
                },
                DownloadCollector = new Utility.CustomObjects.ButtonObject()
                {
                   Title = Strings.GetString(Strings.StringIndex.DOWNLOAD)
                }
            };

            // Quit passes true and Download passes false; the argument only decides whether the
            // download dialog is opened.
            viewModel.Close.Command = new RelayCommand((x) => CloseModal(true));
            viewModel.DownloadCollector.Command = new RelayCommand((x) => CloseModal(false));
            
            _viewModel = viewModel;
            return _viewModel;
        }

        public bool IsClosing()
        {
            return _viewModel.IsClosing;
        }

        private void CloseModal(bool closeApplication)
        {
            // The modal is hidden rather than closed, and this happens before any download dialog
            // is shown.
            _controller.HideModal();

            if (!closeApplication)
            {
                var controller = new SeltaRio.Controllers.Modals.SoftwareUpdate.DownloadSoftwareUpdateController();
                controller.ShowDialogModal();
            }

            // IsClosing is set for both buttons, and only after the download dialog call returns,
            // so it does not tell Quit from Download.
            _viewModel.IsClosing = true;
        }
    }
}
