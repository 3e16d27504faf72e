/*
 * Builds the view model for an information page about installing a utility, with three header and
 * paragraph pairs and three buttons. Done and Cancel both leave the page the same way, by
 * resetting the collector process through GoBack. The download button opens a fixed download
 * address with the system's default handler.
 */
using DotNetPLog;
using SeltaRio.Controllers.Windows.Collectors.Storage.SANHealth;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors.Storage.SANHealth;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.Enums;
using System.Diagnostics;

namespace SeltaRio.Services.Windows.Collectors.Storage.SANHealth
{
    public class InformationService : BaseModalService
    {
        private InformationController _controller;

        public InformationService(InformationController controller)
        {
            _controller = controller;
        }

        /// <summary>
        /// Each call builds a fresh view model, so commands from an earlier call stay bound to
        /// their own instance.
        /// </summary>
        public InformationViewModel GetViewModel()
        {
            InformationViewModel viewModel = new InformationViewModel
            {
                HeaderOne = Strings.GetString(Strings.StringIndex.InstallationInHeaderMessage),
                HeaderTwo = Strings.GetString(Strings.StringIndex.InstallationPostHeaderMessage),
                HeaderThree = Strings.GetString(Strings.StringIndex.InstallationInfoHeaderMessage),
                ParagraphOne = Strings.GetString(Strings.StringIndex.InstallationInParagraphMessage),
                ParagraphTwo = Strings.GetString(Strings.StringIndex.InstallationPostParagraphMessage),
                ParagraphThree = Strings.GetString(Strings.StringIndex.InstallationInfoParagraphMessage),
                CancelButtonText = Strings.GetString(Strings.StringIndex.TenantInfoCancelButtonText),
                DoneButtonText = Strings.GetString(Strings.StringIndex.DoneButtonText),
                DownloadUtilityButtonText = Strings.GetString(Strings.StringIndex.InstallationDownloadUtilityMessage),
            };

            // Done and Cancel run the same reset, so neither button keeps the current collector
            // run going.
            viewModel.DoneButtonAction = new RelayCommand((x) =>
            {
                GoBack();
            });

            viewModel.CancelButtonAction = new RelayCommand((x) =>
            {
                GoBack();
            });

            // Only opens the download; the page stays open and no state changes.
            viewModel.DownloadUtilityButtonAction = new RelayCommand((x) =>
            {
                DownloadUtilityLink();
            });

            return viewModel;
        }

        /// <summary>
        /// Opens browser to download the SANHealth utility
        /// </summary>
        private void DownloadUtilityLink()
        {
            // Process.Start on a URL hands it to the system's default handler, usually the
            // browser; on .NET this needs UseShellExecute.
            Process.Start(new ProcessStartInfo("https://downloads.vendor.example/storage/install-san-health.zip") { UseShellExecute = true });
        }

        /// <summary>
        /// Despite its name this does not step back one page: it resets the whole collector process
        /// with no output options.
        /// </summary>
        private void GoBack()
        {
            AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None, true, true);
        }
    }
}
