/*
 * Common base for window services: the constructor stores the given controller and the
 * TargetManager singleton, and each subclass supplies GetViewModel, which SplashScreenService uses
 * to fill _viewModel.
 */
using SeltaRio.Controllers.Windows.Interfaces;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Services.Windows.Base
{
    public abstract class ServiceBase<TController, TViewModel> : IService<TViewModel>
    {
        protected TargetManager _targetManager;
        protected TController _controller;
        protected TViewModel _viewModel;

        public ServiceBase(TController controller)
        {
            _targetManager = TargetManager.Instance;
            _controller = controller;
        }

        public abstract TViewModel GetViewModel();
    }
}
