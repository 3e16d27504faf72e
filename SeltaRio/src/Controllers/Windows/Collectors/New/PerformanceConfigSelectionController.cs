/*
 * Wizard step that binds a performance-configuration panel to a view model from
 * PerformanceConfigSelectionService. When the step becomes active, it presets the
 * performance-collection checkbox from the asset type stored in the shared StateManager.
 */
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controls.Pages.Collectors.Shared;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Collectors.Shared;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Utility.Common;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Controllers.Windows.Collectors.New
{
    public class PerformanceConfigSelectionController : CustomLinkedListController
    {
        private PerformanceConfigSelectionService _service;
        private readonly StateManager _stateManager;
        public _PerformanceConfigSelectionControl Panel;

        public PerformanceConfigSelectionController(_PerformanceConfigSelectionControl _PerformanceConfigSelectionControl, StateManager stateManager) : base(_PerformanceConfigSelectionControl)
        {
            _stateManager = stateManager;
            Panel = _PerformanceConfigSelectionControl;
            _service = new PerformanceConfigSelectionService(this, _stateManager);
            _panel.DataContext = _service.GetViewModel();
        }

        protected override void OnActive()
        {
            // The preset runs only while the state holds no bool under
            // "WithPerformanceCollectionChecked", so an existing entry leaves the checkbox as it
            // is. Both the view model property and the panel's checkbox are set from
            // "SelectedAssetType".
            if (!_stateManager.Contains<bool>("WithPerformanceCollectionChecked"))
            {
                ((PerformanceConfigSelectionViewModel)_panel.DataContext).WithPerformanceCollectionChecked = IsPerformanceAvailable(_stateManager.Get<CollectionType>("SelectedAssetType"));
                Panel.WithPerformanceCollectionChecked.IsChecked = IsPerformanceAvailable(_stateManager.Get<CollectionType>("SelectedAssetType"));
            }
        }

        private bool IsPerformanceAvailable(CollectionType collectionType)
        {
            // True only for VMAX_1_2, VMAX_3 and PMAX_4, and false for every other asset type; for
            // example, a CollectionType.Unity selection leaves the box unchecked.
            return collectionType != CollectionType.VMAX_1_2 && collectionType != CollectionType.VMAX_3 && collectionType != CollectionType.PMAX_4 ? false : true;
        }

    }
}
