/*
 * Fills the discard-changes dialog with localized title, paragraph and button texts, creating a
 * view model when the caller passes null.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.RapidDiscovery;
using SeltaRio.Models.ViewModels.Modals.RapidDiscovery;
using SeltaRio.Services.Modals.Base;

namespace SeltaRio.Services.Modals.RapidDiscovery
{
    public class RapidDiscoverySavePromptService : BaseModalService<RapidDiscoverySavePromptController, RapidDiscoverySavePromptViewModel>
    {
        public RapidDiscoverySavePromptService(RapidDiscoverySavePromptController controller)
        {
            _controller = controller;
        }

        public RapidDiscoverySavePromptViewModel GetViewModel(RapidDiscoverySavePromptViewModel viewModel)
        {
            _viewModel = viewModel;

            if (_viewModel == null)
            {
                _viewModel = new RapidDiscoverySavePromptViewModel();
            }

            _viewModel.Title = Strings.GetString(Strings.StringIndex.DISCARD_CHANGES);
            _viewModel.Paragraph = Strings.GetString(Strings.StringIndex.DISCARD_CHANGES_PARA);

            // Yes gets text but no command here, so its action is whatever the view model already
            // holds.
            _viewModel.YesButton.Text = Strings.GetString(Strings.StringIndex.TEXT_DISCARD);
            _viewModel.NoButton.Text = Strings.GetString(Strings.StringIndex.TEXT_CONTINUE_EDITING);
            // No only closes the modal, which leaves the unsaved edits in place so editing can
            // continue.
            _viewModel.NoButton.SetCommand(x =>
            {
                _controller.CloseModal();
            });

            return _viewModel;
        }
    }
}
