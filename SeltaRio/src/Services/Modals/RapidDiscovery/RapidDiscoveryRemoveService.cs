/*
 * Builds the dialog that confirms removing scan targets, using a view model from the caller that
 * already carries a RemoveButton command and a ServerCount. Yes runs the caller's removal and then
 * closes the dialog, while No only closes it.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.RapidDiscovery;
using SeltaRio.Models.ViewModels.Modals.RapidDiscovery;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.CustomObjects;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;

namespace SeltaRio.Services.Modals.RapidDiscovery
{
    [ExcludeFromCodeCoverage]
    public class RapidDiscoveryRemoveService : BaseModalService<RapidDiscoveryRemoveController, RapidDiscoveryRemoveViewModel>
    {
        public RapidDiscoveryRemoveService(RapidDiscoveryRemoveController controller)
        {
            _controller = controller;
        }

        public RapidDiscoveryRemoveViewModel GetViewModel(RapidDiscoveryRemoveViewModel viewModel)
        {
            _viewModel = viewModel;
            var noButton = new ButtonObject();
            noButton.Text = Strings.GetString(Strings.StringIndex.TEXT_NOT_THIS_ONE);
            noButton.SetCommand(x =>
            {
                _controller.CloseModal();
            });
            _viewModel.NoButton = noButton;

            // The command is captured before SetCommand replaces it, so the wrapper still calls
            // the caller's original removal.
            ICommand existingCommand = _viewModel.RemoveButton.Command;

            var removeButtonCommand = new System.Action<object>(x =>
            {
                existingCommand.Execute(x);
                _controller.CloseModal();
            });
            _viewModel.RemoveButton.SetCommand(removeButtonCommand);
            _viewModel.RemoveButton.Text = "Yes, remove";

            // ServerCount is inserted as it is, so 3 gives "Do you want to remove 3 target(s)?".
            _viewModel.Title = $"Do you want to remove {_viewModel.ServerCount} target(s)?";

            _viewModel.Paragraph = "Removing targets is a permanent change, and cannot be undone.";

            return _viewModel;
        }
    }
}
