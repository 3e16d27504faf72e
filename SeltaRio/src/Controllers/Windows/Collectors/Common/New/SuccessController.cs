/*
 * Final success page; its options are null when the single-argument constructor is used.
 */
using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Pages.Collectors.Shared.New;
using SeltaRio.Models.Options;
using SeltaRio.Services.Collectors.Shared.New;
using SeltaRio.Services.Collectors.State;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Windows.Collectors.Common.New
{
    [ExcludeFromCodeCoverage]
    public class SuccessController : LinkedListBaseController<_SuccessControl, SuccessService>
    {
        private readonly IStateManager _stateManager;
        public SuccessController(IStateManager stateManager) : this(stateManager, null) { }

        public SuccessController(IStateManager stateManager, SuccessOptions options) : base(new _SuccessControl())
        {
            _stateManager = stateManager;
            _service = new SuccessService(_stateManager,options);
        }

        protected override void OnActive()
        {
            // The view model is built on activation rather than in the constructor, so it is
            // created from state that earlier steps wrote, such as the saved file path.
            _panel.DataContext = _service.GetViewModel();
        }
    }
}
