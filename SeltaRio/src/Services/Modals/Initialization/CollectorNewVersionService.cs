/*
 * Builds the new-version prompt, which shows the running collector version, an illustration
 * template and two buttons, and remembers which button was pressed. Choosing the download button
 * hides this modal, opens the download modal as a dialog, and then closes the prompt; choosing to
 * ignore just closes it. GetViewModel has to run before IsPrimarySelected, because
 * IsPrimarySelected reads the view model created there.
 */
using System;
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
    public class CollectorNewVersionService : BaseModalService<CollectorNewVersionController, CollectorVersionInfoPromptViewModel>
    {
        public CollectorNewVersionService(CollectorNewVersionController controller)
        {
            _controller = controller;
        }

        public CollectorVersionInfoPromptViewModel GetViewModel()
        {
            _viewModel = new CollectorVersionInfoPromptViewModel();
            _viewModel.Title = "New Version of Collector Available";
            _viewModel.Paragraph = "This version of the GartaTro Collector (v " + MetaFileHelper.VersionNumber + ") is <Bold>outdated</Bold> and a new version is available.";
            // FindResource throws when the key is absent, and the as cast yields null when the
            // resource is not a ControlTemplate.
            _viewModel.SvgTemplate = System.Windows.Application.Current.FindResource("SVG_CollectorNewVersionAvailable") as System.Windows.Controls.ControlTemplate;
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
            // Until Quit stores a choice, this returns whatever value the view model was created
            // with.
            return _viewModel.PrimaryButtonSelected;
        }

        #region helpers

        private void Quit(bool primarySelected)
        {
            // The flag is written before the download dialog opens, so the choice survives even if
            // that dialog throws.
            _viewModel.PrimaryButtonSelected = primarySelected;
            if (primarySelected)
            {
                // The prompt stays hidden, not closed, while the download dialog runs, and
                // CloseModal follows only once that call returns.
                _controller.HideModal();
                var downloadController = new DownloadSoftwareUpdateController();
                downloadController.ShowDialogModal();
            }
            _controller.CloseModal();
        }

        #endregion helpers
    }
}
