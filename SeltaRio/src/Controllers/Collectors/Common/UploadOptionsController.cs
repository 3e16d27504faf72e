/*
 * Upload options step with two constructors. One stores only a collection type. The other builds
 * the service from the shared state manager and exposes its view model as both ViewModel and the
 * panel's DataContext.
 */
using SeltaRio.Models.ViewModels.Collectors.Workloads;
using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Pages.Collectors.Shared;
using SeltaRio.Services.Collectors.Common;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Controllers.Collectors.Common
{
    public class UploadOptionsController : LinkedListBaseController<_OptionsSelectionControl, UploadOptionsService>
    {
        public OptionSelectionViewModel ViewModel { get; }
        private CollectionType currentAssettype;

        /// <summary>
        /// This overload sets neither _service nor ViewModel.
        /// </summary>
        public UploadOptionsController(CollectionType type) : base(new _OptionsSelectionControl())
        {
            this.currentAssettype = type;
        }

        public UploadOptionsController(IStateManager stateManager) : base(new _OptionsSelectionControl())
        {
            GartaTro.Collector.Common.Helper.Enforce.NotNull(stateManager, nameof(stateManager));

            _service = new UploadOptionsService(this, stateManager);
            ViewModel = _service.GetViewModel();
            _panel.DataContext = ViewModel;
        }
    }
}
