/*
 * Sets up a confirmation modal for removing targets on the view model the caller passes in. The
 * caller's existing Remove command is wrapped so that confirming runs it and then closes the
 * modal, while No only closes.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using DotNetPLog;
using SeltaRio.Controllers.Modals.RapidDiscovery;
using SeltaRio.Models.ViewModels.Modals.RapidDiscovery;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Services.Modals.RapidDiscovery
{
    [ExcludeFromCodeCoverage]
    public class RapidDiscoveryRemoveService : BaseModalService<RapidDiscoveryRemoveController, RapidDiscoveryRemoveViewModel>
    {
        public RapidDiscoveryRemoveService(RapidDiscoveryRemoveController controller) { _controller = controller; }

        public RapidDiscoveryRemoveViewModel GetViewModel(RapidDiscoveryRemoveViewModel viewModel)
        {
            _viewModel = viewModel;

            _viewModel.NoButton = new ButtonObject
            {
                Text = Strings.GetString(Strings.StringIndex.Button_No_GoBack)
            };
            _viewModel.NoButton.SetCommand(x => { _controller.CloseModal(); });

            // The current command is captured before SetCommand replaces it; reading it inside the
            // lambda would get the wrapper itself.
            ICommand currentCommand = _viewModel.RemoveButton.Command;
            Action<object> toExec = x =>
            {
                currentCommand.Execute(x);
                _controller.CloseModal();
            };

            _viewModel.RemoveButton.SetCommand(toExec);
            _viewModel.RemoveButton.Text = "Yes, remove";

            // ServerCount fills the title; for example, 3 gives "Do you want to remove 3
            // target(s)?".
            _viewModel.Title = string.Format("Do you want to remove {0} target(s)?", _viewModel.ServerCount);
            _viewModel.Paragraph = "Removing targets is a permanent change, and cannot be undone.";

            return _viewModel;
        }
    }
}
