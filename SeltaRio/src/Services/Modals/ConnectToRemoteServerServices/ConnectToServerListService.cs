/*
 * Backs the modal shown while connecting to a remote server. GetViewModel builds a loading view
 * model with localized cancel and connecting texts, stores it in the inherited _viewModel and
 * binds the cancel button to Cancel.
 */
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controllers.Modals.ConnectToRemoteServerControllers;
using SeltaRio.Helper;
using SeltaRio.Models.Commands;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.Enums;
using DotNetPLog;

using SeltaRio.Models.ViewModels.Modals.ConnectToRemoteServerViewModels;
namespace SeltaRio.Services.Modals.ConnectToRemoteServerServices
{
    public class ConnectToServerListService : ConnectionServiceBase<ConnectToServerListController, ConnectToServerListViewModel>
    {
        public ConnectToServerListService(ConnectToServerListController controller) : base(controller)
        {

        }

        public ConnectToServerListViewModel GetViewModel()
        {
            var viewModel = new ConnectToServerListViewModel()
            {

                CancelButtonText = Strings.GetString(Strings.StringIndex.CANCEL),
                ConnectingText = Strings.GetString(Strings.StringIndex.CONNECTINGTOMESSAGE)

            };

            viewModel.CancelButtonAction = new RelayCommand((x) => Cancel());



            _viewModel = viewModel;

            return viewModel;
        }


        public void Cancel()
        {
            _targetManager.CancelTargetConnection(_target);

            _controller.CloseModal();

            // As a last step, after the target manager is told to stop and the modal has closed,
            // the shared ConnectionHelper instance is told that the connection to _target was
            // cancelled.
            SingeltonBase<ConnectionHelper>.Instance.ConnectionToTargetCancelled(_target);
        }

    }
}
