/*
 * Builds the view model for a modal where the user picks how an SSL certificate is supplied: from
 * the Windows certificate store, from chosen files, or by clearing it. GetViewModel fills the
 * localized texts and the three options, then wires two commands. SelectOption records the picked
 * row's enum value in SelectedOption, and OK closes the modal through the controller. No result
 * object is built here; the choice stays in SelectedOption on the view model.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.ConnectToEvteToControllers;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Entities;
using SeltaRio.Models.ViewModels.Modals.ConnectToEvteToViewModels;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.Enums;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SeltaRio.Services.Modals.ConnectToEvteToServices
{
    public class EvtetoSslCertificateOptionSelectionService : BaseModalService
    {
        private EvtetoSslCertificateOptionSelectionController _controller;

        public EvtetoSslCertificateOptionSelectionService(EvtetoSslCertificateOptionSelectionController controller)
        {
            _controller = controller;
        }

        public EvtetoSslCertificateOptionSelectionViewModel GetViewModel(string targetName)
        {
            var viewModel = new EvtetoSslCertificateOptionSelectionViewModel()
            {
                Title = Strings.GetString(Strings.StringIndex.VMWARESSLCERTIOPTIONHEADER),
                CertificateOptions = GetOptions(),
                OkButtonText = Strings.GetString(Strings.StringIndex.OK),
                CancelButtonText = Strings.GetString(Strings.StringIndex.CANCEL)
            };

            // A null or empty target name uses the general note; otherwise the note text is a
            // format string into which targetName is passed as argument 0.
            if (string.IsNullOrEmpty(targetName))
            {
                viewModel.Notes = Strings.GetString(Strings.StringIndex.VMWARESSLCERTIONOPTIONNOTESGENERAL);
            }
            else
            {
                var note = Strings.GetString(Strings.StringIndex.VMWARESSLCERTIONOPTIONNOTESDESTTARGET);
                viewModel.Notes = string.Format(note, targetName);
            }

            // OK can run only while SelectedOption differs from NONE, so it stays unavailable
            // until an option has been picked.
            viewModel.OK = new RelayCommand(x => viewModel.SelectedOption != EvtetoSslCertificateOption.NONE, x => ReturnModal());
            // The CanExecute check rejects a null row; Execute stores only the row's enum value,
            // not the row itself.
            viewModel.SelectOption = new RelayCommand<EvteToSslCertificateOptionViewModel>(optionViewModel => optionViewModel != null, optionViewModel => viewModel.SelectedOption = optionViewModel.Option);

            return viewModel;
        }

        /// <summary>
        /// The order of the AddRange call sets the display order: certificate store, then files,
        /// then clear.
        /// </summary>
        private ObservableCollection<EvteToSslCertificateOptionViewModel> GetOptions()
        {
            var options = new List<EvteToSslCertificateOptionViewModel>();

            var selectCertFromCertStoreOption = new EvteToSslCertificateOptionViewModel(Strings.GetString(Strings.StringIndex.VMWARESSLCERTIOPTIONWINDOWS), EvtetoSslCertificateOption.WINDOWS_CERT_STORE);
            var chooseCertificateFilesOption = new EvteToSslCertificateOptionViewModel(Strings.GetString(Strings.StringIndex.VMWARESSLCERTIOPTIONCHOOSEFILES), EvtetoSslCertificateOption.CHOOSE_FILES);
            var clearCertificateAndFilesOption = new EvteToSslCertificateOptionViewModel(Strings.GetString(Strings.StringIndex.VMWARESSLCERTIOPTIONCLEAR), EvtetoSslCertificateOption.CLEAR);

            options.AddRange(new[] { selectCertFromCertStoreOption, chooseCertificateFilesOption, clearCertificateAndFilesOption });

            return new ObservableCollection<EvteToSslCertificateOptionViewModel>(options);
        }

        /// <summary>
        /// CloseModal takes no intent here, and this view model has no cancel command.
        /// </summary>
        private void ReturnModal()
        {
            _controller.CloseModal();
        }
    }
}
