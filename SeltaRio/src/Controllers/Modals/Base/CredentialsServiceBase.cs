/*
 * Generic base for credential services: it keeps the controller given to its constructor, leaves
 * the view model for subclasses to set, and requires them to build the CredentialsResponseModel.
 */
using SeltaRio.Models.DataModels;

namespace SeltaRio.Controllers.Modals.Base
{
    public abstract class CredentialsServiceBase<TController, TViewModel> : ICredentialService
    {
        #region Fields
        protected TController _controller;
        protected TViewModel _viewModel;
        protected TargetManager _targetManager => TargetManager.Instance;
        #endregion

        #region Concrete Methods
        public CredentialsServiceBase(TController controller)
        {
            _controller = controller;
        }
        public abstract CredentialsResponseModel GetCredentialsResponseModel();
        #endregion
    }
}
