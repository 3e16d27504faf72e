/*
 * Builds the prompt offering a newer version and records which button the user chose. GetViewModel
 * stores the view model in _viewModel, and both button commands write the choice back to it
 * through CloseModal. ShouldPerformUpdate reads that choice, so GetViewModel must run first, and a
 * caller should query it after the modal closes.
 */
using SeltaRio.Controllers.Modals.SoftwareUpdate;
using SeltaRio.Helper;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Modals.SoftwareUpdateViewModels;
using SeltaRio.Services.Modals.Base;
using DotNetPLog;

namespace SeltaRio.Services.Modals.SoftwareUpdateServices
{
    /// <summary>
    /// Offers a new version; the user either closes or starts the download.
    /// </summary>
    public class NewVersionAvailableService : BaseModalService<NewVersionAvailableController, NewVersionAvaliableViewModel>
    {
        public NewVersionAvailableService(NewVersionAvailableController controller)
        {
            _controller = controller;
        }


        public NewVersionAvaliableViewModel GetViewModel()
        {
            var viewModel = new NewVersionAvaliableViewModel()
            {
                Title = Strings.GetString(Strings.StringIndex.NEWVERSIONAVAILABLETITLE),
                Message = string.Format(Strings.GetString(Strings.StringIndex.NEWVERSIONAVAILABLECOLLECTOR), MetaFileHelper.VersionNumber),
                Close = new Utility.CustomObjects.ButtonObject()
                {
                    Title = Strings.GetString(Strings.StringIndex.CLOSEAPP)
                },
                DownloadCollector = new Utility.CustomObjects.ButtonObject()
                {
                    Title = Strings.GetString(Strings.StringIndex.DOWNLOAD)
                }
            };

            // Close passes false and Download passes true, the reverse of the expired-build modal,
            // where true means quit.
            viewModel.Close.Command = new RelayCommand((x) => CloseModal(false));
            viewModel.DownloadCollector.Command = new RelayCommand((x) => CloseModal(true));

            _viewModel = viewModel;
            return _viewModel;
        }

        /// <summary>
        /// Before any button is pressed, this reports the view model's initial value rather than a
        /// user choice.
        /// </summary>
        public bool ShouldPerformUpdate()
        {
            return _viewModel.ShouldPerformUpdate;
        }
        /// <summary>
        /// The choice is stored before hiding. The download dialog opens only after this modal is
        /// hidden and blocks until it closes.
        /// </summary>
        private void CloseModal(bool performUpdate)
        {
            _viewModel.ShouldPerformUpdate = performUpdate;
            _controller.HideModal();

            // Closing the prompt stores false and opens nothing further.
            if (performUpdate)
            {
                new DownloadSoftwareUpdateController().ShowDialogModal();
            }
            
        }
    }
}
