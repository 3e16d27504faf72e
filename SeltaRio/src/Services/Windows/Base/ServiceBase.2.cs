/*
 * Shared base for window services. It stores the controller it is given and takes the shared
 * TargetManager instance. Each subclass builds and returns its own view model.
 */
using DotNetPLog;
using SeltaRio.Models.ViewModels;
using SeltaRio.Models.ViewModels.Modals;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Helper;
using GartaTro.Collector.Next;

namespace SeltaRio.Services.Windows.Base
{
    /// <summary>
    /// TController is kept as-is in _controller. TViewModel is the type that GetViewModel returns and that
    /// _viewModel holds.
    /// </summary>
    public abstract class ServiceBase<TController, TViewModel> : SeltaRio.Controllers.Windows.Interfaces.IService<TViewModel>
    {
        protected TargetManager _targetManager;
        protected TController _controller;

        protected TViewModel _viewModel;

        public ServiceBase(TController controller)
        {
            _targetManager = TargetManager.Instance;
            this._controller = controller;
        }

        public abstract TViewModel GetViewModel();

    }
}
