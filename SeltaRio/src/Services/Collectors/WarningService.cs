/*
 * Builds the warning modal that comes before connecting to a target, with continue, cancel and
 * back commands. One collection type gets attention text and two paragraphs, and any other type
 * gets an empty warning with the same buttons. Continue sets up a server connection, connects
 * through the controller and then registers the target, in that order.
 */
using DotNetPLog;
using SeltaRio.Controllers.Windows.Collectors;
using SeltaRio.Helper;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.Enums;
using System;

namespace SeltaRio.Services.Collectors
{
    public class WarningService : BaseModalService
    {
        private WarningController _controller;

        public WarningService(WarningController controller)
        {
            _controller = controller;
        }

        public WarningViewModel GetViewModel(CollectionType type)
        {
            WarningViewModel viewModel;
            // Only this collection type fills the icon and paragraph texts; for other types those
            // properties are left unset.
            if (type == CollectionType.NetApp)
            {
                viewModel = GetNetAppViewModel();
            }
            else
            {
                viewModel = new WarningViewModel();
            }

            // Button labels and commands are set after the branch, so both kinds of view model get
            // them.
            viewModel.ContinueText = Strings.GetString(Strings.StringIndex.CONTINUE);
            viewModel.CancelText = Strings.GetString(Strings.StringIndex.CANCEL);
            viewModel.BackText = Strings.GetString(Strings.StringIndex.BACK);

            Action<object> continueAction = x =>
            {
                ConnectToTarget();
            };
            viewModel.ContinueAction = new RelayCommand(continueAction);

            Action<object> cancelAction = x =>
            {
                AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None, true, true);
            };
            viewModel.CancelAction = new RelayCommand(cancelAction);

            Action<object> backAction = x =>
            {
                _controller.GoBack();
            };
            viewModel.BackAction = new RelayCommand(backAction);

            return viewModel;
        }

        private void ConnectToTarget()
        {
            // The provider wrapping the controller is made the current connection before the
            // controller connects. CurrentTarget is read only after connecting, so its Name comes
            // from the connection just made.
            ConnectionHelper.Instance.SetCurrentConnection(new ServerConnectionProvider(_controller), false);
            _controller.ConnectToTarget();
            // The target is registered with the Driver protocol, the WriteGlov option and no extra
            // argument.
            _targetManager.AddRemoteTarget(ConnectionHelper.Instance.CurrentTarget.Name, TargetProtocol.Driver, RemoteTargetOptions.WriteGlov, null);
        }

        private WarningViewModel GetNetAppViewModel()
        {
            return new WarningViewModel
            {
                WarningIconText = Strings.GetString(Strings.StringIndex.ATTENTION),
                ParagraphOne = Strings.GetString(Strings.StringIndex.NETAPP_WARNING_PARAGRAPH_ONE),
                ParagraphTwo = Strings.GetString(Strings.StringIndex.NETAPP_WARNING_PARAGRAPH_TWO)
            };
        }
    }
}
