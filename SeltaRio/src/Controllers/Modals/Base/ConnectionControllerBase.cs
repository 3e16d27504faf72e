/*
 * Generic base for connection-progress modal controllers. The three UpdateConnectionStatus
 * overloads, SetConnectionError and RetryConnection pass their arguments straight to _service. A
 * subclass must assign _service before any of them runs, because none of them checks it for null.
 * The open, dialog, close and hide methods manage the window and AppRunner's window stack, and
 * return early while _modal is null.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.Interfaces;
using SeltaRio.Utility.Enums;
using System.Windows;

namespace SeltaRio.Controllers.Modals.Base
{
    public abstract class ConnectionControllerBase<TModal, TService> : IConnectionControllerModal where TModal : Window where TService : IConnectionServiceModal
    {
        protected TModal _modal;
        protected TService _service;
        #region Public Methods
        public virtual void UpdateConnectionStatus(Target target, ConnectionStatusType status)
        {
            // Each overload only forwards, so all status logic lives in the service.
            _service.UpdateConnectionStatus(target, status);
        }

        public virtual void UpdateConnectionStatus(Target target, string display, int progress)
        {
            _service.UpdateConnectionStatus(target, display, progress);
        }
        public virtual void UpdateConnectionStatus(string targetDisplayName, ConnectionStatusType connectionStatusType)
        {
            _service.UpdateConnectionStatus(targetDisplayName, connectionStatusType);
        }

        public virtual void SetConnectionError(Target target, string title, string body)
        {
            _service.SetConnectionError(target, title, body);
        }

        public virtual void RetryConnection()
        {
            _service.RetryConnection();
        }
        #endregion
        #region Concrete Methods
        public virtual void OpenModal()
        {
            if (_modal == null)
                return;

            AppRunner.AddWindowToStack(_modal);
            _modal.Show();
        }

        public virtual void ShowDialogModal()
        {
            if (_modal == null)
                return;

            AppRunner.AddWindowToStack(_modal);
            // ShowDialog blocks until the window closes, so this call does not return while the
            // dialog is up.
            _modal.ShowDialog();
        }

        public virtual void CloseModal()
        {
            if (_modal == null)
                return;

            AppRunner.RemoveWindowFromStack(_modal);
            _modal.Close();
        }
        #endregion

        public virtual void HideModal()
        {
            if (_modal == null)
                return;

            // The window leaves the stack even though Hide keeps it alive for a later OpenModal.
            AppRunner.RemoveWindowFromStack(_modal);
            _modal.Hide();
        }
    }
}
