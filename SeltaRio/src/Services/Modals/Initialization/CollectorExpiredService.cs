/*
 * Builds the prompt shown when the running collector build is outdated, and records which of its
 * two buttons the user chose. GetViewModel must run first, because it creates the view model that
 * Quit and IsPrimarySelected read. It also wires both buttons to Quit, each with a different flag.
 * The primary path hides this modal and opens the software download modal before closing; the
 * secondary path only closes.
 */
using SeltaRio.Controllers.Modals.Initialization;
using SeltaRio.Controllers.Modals.SoftwareUpdate;
using SeltaRio.Helper;
using SeltaRio.Models.ViewModels.Modals.Initialization;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.CustomObjects;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace SeltaRio.Services.Modals.Initialization
{
    [ExcludeFromCodeCoverage]
    public class CollectorExpiredService : BaseModalService<CollectorExpiredController, CollectorVersionInfoPromptViewModel>
    {
        public CollectorExpiredService(CollectorExpiredController controller)
        {
            _controller = controller;
        }

        public CollectorVersionInfoPromptViewModel GetViewModel()
        {
            _viewModel = new CollectorVersionInfoPromptViewModel();

            _viewModel.Title = "Collector Expired";
            // The version shown is read from MetaFileHelper when GetViewModel runs; the bold tag
            // is carried inside the paragraph text itself.
            _viewModel.Paragraph = $"This version of the GartaTro Collector (v {MetaFileHelper.VersionNumber}) is <Bold>outdated</Bold> and a new version is available.";

            // WPF's FindResource throws if the key is not found, and the as cast yields null if
            // the resource is not a ControlTemplate.
            _viewModel.SvgTemplate = Application.Current.FindResource("SVG_CollectorExpired") as ControlTemplate;
            _viewModel.SvgHeight = 155;

            var primaryButton = new ButtonObject();
            primaryButton.Text = "Download New Collector";
            primaryButton.SetCommand(x => Quit(true));

            var secondaryButton = new ButtonObject();
            secondaryButton.Text = "Quit";
            secondaryButton.SetCommand(x => Quit(false));

            _viewModel.PrimaryButton = primaryButton;
            _viewModel.SecondaryButton = secondaryButton;

            return _viewModel;
        }

        public bool? IsPrimarySelected()
        {
            // Returns the flag Quit stored; before any button is pressed it holds whatever the new
            // view model starts with.
            return _viewModel.PrimaryButtonSelected;
        }

        #region Private Methods
        private void Quit(bool primarySelected)
        {
            _viewModel.PrimaryButtonSelected = primarySelected;

            // On the primary path this modal is hidden and the download modal opened, and only
            // then does the shared CloseModal below run.
            if (primarySelected)
            {
                _controller.HideModal();
                new DownloadSoftwareUpdateController().ShowDialogModal();
            }
			
            _controller.CloseModal();
        }
        #endregion
    }
}
