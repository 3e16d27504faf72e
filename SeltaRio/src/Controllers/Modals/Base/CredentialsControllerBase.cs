/*
 * Generic base for credential-prompt controllers whose window also implements ICredentialModal.
 * The constructor takes the window and a cached-password flag and leaves _service for the
 * subclass. When the flag is set, both open paths call SetCachedPasswordDummy on the window before
 * showing it. Subclasses must also supply an OpenModal overload that returns a
 * CredentialsResponseModel through an out parameter.
 */
using SeltaRio.Models.DataModels;
using System.Windows;

namespace SeltaRio.Controllers.Modals.Base
{
    #region ICredentialController
    public abstract class CredentialsControllerBase<TModal, TService> : ICredentialController where TModal : Window, ICredentialModal where TService : ICredentialService
    {
        #region Fields
        protected TModal _modal;
        protected TService _service;
        protected bool _isPasswordCached;
        #endregion

        public abstract void OpenModal(out CredentialsResponseModel creds);

        #region Constructors
        public CredentialsControllerBase(TModal modal, bool isPasswordCached)
        {
            _modal = modal;
            _isPasswordCached = isPasswordCached;
        }
        #endregion

        #region Concrete Methods
        public virtual void OpenModal()
        {
            if (_modal == null)
                return;

            // Applied before Show, so the window is already in its cached-password state when it
            // appears. The close and hide paths do not undo it.
            if (_isPasswordCached)
                _modal.SetCachedPasswordDummy();

            AppRunner.AddWindowToStack(_modal);
            _modal.Show();
        }

        public virtual void ShowDialogModal()
        {
            if (_modal == null)
                return;

            if (_isPasswordCached)
                _modal.SetCachedPasswordDummy();
            AppRunner.AddWindowToStack(_modal);
            _modal.ShowDialog();
        }

        public virtual void CloseModal()
        {
            if (_modal == null)
                return;

            AppRunner.RemoveWindowFromStack(_modal);
            _modal.Close();
        }
        public virtual void HideModal()
        {
            if (_modal == null)
                return;

            AppRunner.RemoveWindowFromStack(_modal);
            _modal.Hide();
        }
        #endregion
    }
    #endregion
}
