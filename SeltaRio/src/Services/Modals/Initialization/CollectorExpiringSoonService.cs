/*
 * Builds the expiring-soon prompt, which shows the running collector version, an illustration
 * template and two buttons, and records which button the user picked. The primary button hides
 * this modal, shows the download modal as a dialog, and then closes the prompt; the secondary
 * button only closes it. IsPrimarySelected reads the view model that GetViewModel creates, so
 * GetViewModel must run first.
 */
using System.Diagnostics.CodeAnalysis;
using SeltaRio.Controllers.Modals.Initialization;
using SeltaRio.Controllers.Modals.SoftwareUpdate;
using SeltaRio.Helper;
using SeltaRio.Models.ViewModels.Modals.Initialization;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Services.Modals.Initialization
{
    [ExcludeFromCodeCoverage]
    public class CollectorExpiringSoonService : BaseModalService<CollectorExpiringSoonController, CollectorVersionInfoPromptViewModel>
    {
        public CollectorExpiringSoonService(CollectorExpiringSoonController controller)
        {
            _controller = controller;
        }

        public CollectorVersionInfoPromptViewModel GetViewModel()
        {
            _viewModel = new CollectorVersionInfoPromptViewModel();
            _viewModel.Title = "Collector is Expiring Soon";
            _viewModel.Paragraph = "This version of the GartaTro Collector (v " + MetaFileHelper.VersionNumber + ") is <Bold>expiring soon</Bold> and a new version is available.";
            // The as cast gives null when the resource is not a ControlTemplate, while
            // FindResource itself throws when the key is missing.
            _viewModel.SvgTemplate = System.Windows.Application.Current.FindResource("SVG_CollectorExpiringSoon") as System.Windows.Controls.ControlTemplate;
            _viewModel.SvgHeight = 155;

            _viewModel.PrimaryButton = new ButtonObject();
            _viewModel.PrimaryButton.Text = "Download New Collector";
            _viewModel.PrimaryButton.SetCommand(x => Quit(true));

            _viewModel.SecondaryButton = new ButtonObject();
            _viewModel.SecondaryButton.Text = "Ignore & Continue";
            _viewModel.SecondaryButton.SetCommand(x => Quit(false));

            return _viewModel;
        }

        public bool? IsPrimarySelected()
        {
            // Returns whatever the view model holds until Quit stores the user's choice.
            return _viewModel.PrimaryButtonSelected;
        }

        #region helpers

        private void Quit(bool primarySelected)
        {
            // The choice is stored before any other modal is shown, so it is recorded even if
            // opening the download dialog throws.
            _viewModel.PrimaryButtonSelected = primarySelected;
            if (primarySelected)
            {
                // The prompt is hidden while the download dialog is open and is closed only after
                // ShowDialogModal returns.
                _controller.HideModal();
                var downloadController = new DownloadSoftwareUpdateController();
                downloadController.ShowDialogModal();
            }
            _controller.CloseModal();
        }

        #endregion helpers
    }
}
