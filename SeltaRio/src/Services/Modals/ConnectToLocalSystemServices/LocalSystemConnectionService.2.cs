using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controllers.Modals.ConnectToLocalSystemControllers;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Modals.ConnectoToLocalSystemViewModels;
using DotNetPLog;

namespace SeltaRio.Services.Modals.ConnectToLocalSystemServices
{
    /// <summary>
    /// Connect to Local System connection service
    /// </summary>
    public class LocalSystemConnectionService : ConnectionServiceBase<LocalSystemConnectionController, LocalSystemConnectionViewModel>
    {
        /// <summary>
        /// Default constructor 
        /// </summary>
        /// <param name="controller"></param>
        public LocalSystemConnectionService(LocalSystemConnectionController controller) : base(controller)
        {

        }

        /// <summary>
        /// Returns the Connection modal view model
        /// </summary>
        /// <returns></returns>
        public LocalSystemConnectionViewModel GetViewModel()
        {
            // Only Cancel is wired here; the connection itself is started separately through
            // StartConnection.
            LocalSystemConnectionViewModel viewModel = new LocalSystemConnectionViewModel
            {
                CancelButtonText = Strings.GetString(Strings.StringIndex.button_cancel),
                Cancel = new RelayCommand((x) => { Cancel(); })
            };

            _viewModel = viewModel;
            return viewModel;
        }

        /// <summary>
        /// Starts the connection to the local system.
        /// </summary>
        public void StartConnection()
        {
            _targetManager.AddLocalSystemAsTarget();
        }

        private void Cancel()
        {
            // Unlike the remote dialog, _target is passed without a null check.
            _targetManager.CancelTargetConnection(_target);
            _controller.CloseModal();
        }
    }
}
