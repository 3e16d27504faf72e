/*
 * Builds the warning modal shown when the collector is expiring, offering either Ignore or
 * Download Collector. Both buttons go through CloseModal, which records the choice in the view
 * model and hides the modal. For Download, CloseModal also opens the software-update download
 * dialog. IsContinuing reads the recorded choice afterwards, so it needs GetViewModel to have run.
 */
using SeltaRio.Models.Commands;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Controllers.Modals.QuitControllers;
using SeltaRio.Models.ViewModels.Modals.QuitViewModels;
using SeltaRio.Services.Modals.Base;
using DotNetPLog;
using System;
using System.Windows;
using SeltaRio.Controllers.Modals.SoftwareUpdate;
using SeltaRio.Helper;
using StringIndex = DotNetPLog.Strings.StringIndex;

namespace SeltaRio.Services.Modals.QuitServices
{
    public class CollectorExpiringWarningService : BaseModalService<CollectorExpiringWarningController, CollectorExpiringWarningViewModel>
    {
        #region Constructor(s)
        public CollectorExpiringWarningService(CollectorExpiringWarningController controller)
        {
            _controller = controller;
        }
        #endregion

        public CollectorExpiringWarningViewModel GetViewModel()
        {
            // The title says the user is unregistered when MetaFileHelper reports that; otherwise
            // it uses the old-version text.
            StringIndex ReasonIndex = (MetaFileHelper.IsUnregisteredUser) ? StringIndex._241_unregistered_user_1365 : StringIndex._242_old_version_of_collector_1363;

            _viewModel = new CollectorExpiringWarningViewModel()
            {
                Title = Strings.GetString(ReasonIndex),
                Message = string.Format(Strings.GetString(StringIndex._240_desc_Collector_expiring_warning), MetaFileHelper.VersionNumber),

                Ignore = new ButtonObject()
                {
                    Title = Strings.GetString(StringIndex._740_Ignore), 
                },
                DownloadCollector = new ButtonObject()
                {
                    Title = Strings.GetString(StringIndex._77_Download_Collector)
                }
            };

            var IgnoreAction = new Action<object>((x) => 
            {
                CloseModal(true);
            });
            _viewModel.Ignore.Command = new RelayCommand(IgnoreAction);

            // Download maps to false: the application does not continue, and CloseModal opens the
            // download dialog instead.
            var DoNotContinueAction = new Action<object>((x) =>
            {
                CloseModal(false);
            });
            _viewModel.DownloadCollector.Command = new RelayCommand(DoNotContinueAction);

            return _viewModel;
        }

        private void CloseModal(bool continueApplication)
        {
            _viewModel.IsContinuing = continueApplication;
            // The warning is hidden before the download dialog is opened, so it is out of view by
            // the time that dialog appears.
            _controller.HideModal();

            if (!continueApplication)
            {
                new DownloadSoftwareUpdateController().ShowDialogModal();
            }
        }

        public bool IsContinuing()
        {
            return _viewModel.IsContinuing;
        }
    }
}
