/*
 * Fills a prompt asking whether to start a new scan and lose the unfinished one, creating the view
 * model when the caller passes null. Only the No button gets a command here, which closes the
 * modal; the Yes button gets its text but keeps whatever command the view model already has.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.RapidDiscovery;
using SeltaRio.Models.ViewModels.Modals.RapidDiscovery;
using SeltaRio.Services.Modals.Base;

namespace SeltaRio.Services.Modals.RapidDiscovery
{
    public class RapidDiscoverySavePromptService : BaseModalService<RapidDiscoverySavePromptController, RapidDiscoverySavePromptViewModel>
    {
        public RapidDiscoverySavePromptService(RapidDiscoverySavePromptController controller) { _controller = controller; }

        public RapidDiscoverySavePromptViewModel GetViewModel(RapidDiscoverySavePromptViewModel viewModel)
        {
            _viewModel = viewModel;
            // A null argument gets a fresh view model, so the text setters below always have a
            // target.
            if(_viewModel == null) _viewModel = new RapidDiscoverySavePromptViewModel();
            _viewModel.Title = Strings.GetString(Strings.StringIndex.Body_StartRapidDiscovery_RapidDiscoveryNotFinished);
            _viewModel.Paragraph = Strings.GetString(Strings.StringIndex.Body_StartRapidDiscovery_ConfirmNewScanAndLooseExistingScan);
            _viewModel.YesButton.Text = Strings.GetString(Strings.StringIndex.Button_StartRapidDiscovery_Yes_StartNewScan);
            _viewModel.NoButton.Text = Strings.GetString(Strings.StringIndex.Button_StartRapidDiscovery_No);
            _viewModel.NoButton.SetCommand(x => { _controller.CloseModal(); });
            return _viewModel;
        }
    }
}
