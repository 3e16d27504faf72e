/*
 * Gives every modal service a TargetManager reference taken from TargetManager.Instance at
 * construction. The generic layer adds a controller, set by one constructor, and a view model slot
 * that derived services fill themselves.
 */
using SeltaRio.Controllers.Modals.Base;

namespace SeltaRio.Services.Modals.Base
{
    public abstract class BaseModalService
    {
        protected TargetManager _targetManager;

        public BaseModalService()
        {
            _targetManager = TargetManager.Instance;
        }
    }

    public abstract class BaseModalService<TController, TViewModel> : BaseModalService
    {
        protected TController _controller;
        protected TViewModel _viewModel;

        public BaseModalService() : base()
        {
            // no-op
        }

        public BaseModalService(TController controller) : base()
        {
            _controller = controller;
        }
    }
}
