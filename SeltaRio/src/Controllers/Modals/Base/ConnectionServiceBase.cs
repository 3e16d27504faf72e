/*
 * Generic base for connection services that turn status reports into view-model changes and close
 * the controller's modal when a connection ends. The constructor sets only the controller.
 * _viewModel is left for the subclass and must be set before any report with a non-null target
 * arrives.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.Interfaces;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Controllers.Modals.Base
{
    public abstract class ConnectionServiceBase<TController, TViewModel> : IConnectionServiceModal where TController : IConnectionControllerModal where TViewModel : IConnectionViewModelModal
    {
        protected TController _controller;
        protected TViewModel _viewModel;
        protected Target _target;
        protected TargetManager _targetManager => TargetManager.Instance;

        public ConnectionServiceBase(TController controller)
        {
            _controller = controller;
        }

        #region Virtual

        public virtual void UpdateConnectionStatus(Target target, ConnectionStatusType status)
        {
            if (target == null && _target == null)
                return;

            // The first report only records the target, even if its status is already SUCCESS or
            // FAILED. Once _target is set, the target argument is ignored and only the status
            // matters.
            if (_target == null)
            {
                _target = target;
                // ConnectingText is used as a format string: for example, "Connecting to {0}" with
                // the name srv1 becomes "Connecting to srv1".
                _viewModel.ConnectingText = string.Format(_viewModel.ConnectingText, _target.Name);
            }
            else if (status == ConnectionStatusType.SUCCESS || status == ConnectionStatusType.FAILED)
                _controller.CloseModal();
        }

        public virtual void UpdateConnectionStatus(Target target, string displayStatus, int progress)
        {
            if (target == null)
                return;

            _viewModel.Status = displayStatus;
            _viewModel.Progress = progress;
        }

        public virtual void UpdateConnectionStatus(string targetDisplayName, ConnectionStatusType connectionStatusType)
        {
            if (string.IsNullOrEmpty(targetDisplayName))
                return;
        }

        public virtual void SetConnectionError(Target target, string title, string body)
        {
            if (target == null)
                return;

            _viewModel.Progress = 0;
            _viewModel.Status = body;
        }

        public virtual void RetryConnection() { }

        #endregion
    }
}
