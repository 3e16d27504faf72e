/*
 * Builds two wizard steps over the shared StateManager. HitachiClusterSelectionControllerV2 only
 * binds its panel to a view model from HitachiClusterSelectionServiceV2.
 * PerformanceConfigSelectionController holds the page where the user chooses whether to collect
 * performance data. On activation it defaults the checkbox by asset type unless a choice is
 * already stored, and it sets the title and hint texts for PMAX_4 or for every other type.
 */
using DotNetPLog;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controls.Pages.Collectors.Shared;
using SeltaRio.Controls.Pages.Collectors.Storage.Hitachi;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Collectors.Shared;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Collectors.Storage.Hitachi;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Helper;
using GartaTro.Collector.Next.Interfaces;
using System.Linq;

namespace SeltaRio.Controllers.Windows.Collectors.New
{
    public class HitachiClusterSelectionControllerV2 : CustomLinkedListController
    {
        private HitachiClusterSelectionServiceV2 _service;
        private readonly StateManager _stateManager;

        public HitachiClusterSelectionControllerV2(StateManager stateManager) : base(new _HitachiClusterSelectionControl())
        {
            _stateManager = stateManager;
            _service = new HitachiClusterSelectionServiceV2(controller: this, _stateManager);
            _panel.DataContext = _service.GetViewModel();
        }
    }

    public class PerformanceConfigSelectionController : CustomLinkedListController
    {
        private PerformanceConfigSelectionService _service;
        private readonly StateManager _stateManager;
        /// <summary>
        /// The typed panel lets OnActive write the checkbox and labels directly, in addition to
        /// going through the view model.
        /// </summary>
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
            var vm = (PerformanceConfigSelectionViewModel)_panel.DataContext;

            // The default is applied only while no WithPerformanceCollectionChecked entry exists,
            // so a stored choice survives later activations. The view model and the checkbox are
            // both set to the same value.
            if (!_stateManager.Contains<bool>("WithPerformanceCollectionChecked"))
            {
                vm.WithPerformanceCollectionChecked = IsPerformanceAvailable(_stateManager.Get<CollectionType>("SelectedAssetType"));
                Panel.WithPerformanceCollectionChecked.IsChecked = IsPerformanceAvailable(_stateManager.Get<CollectionType>("SelectedAssetType"));
            }

            // PMAX_4 gets the configuration-performance title and hint. Every other type gets the
            // selection-page information and learn-more texts.
            if (_stateManager.Get<CollectionType>("SelectedAssetType") == CollectionType.PMAX_4)
            {
                vm.ConfigPerformanceLabel = Strings.GetString(Strings.StringIndex.ConfigurationPerformanceTitle);
                vm.ConfigPerformanceDescLabel = Strings.GetString(Strings.StringIndex.ConfigurationPerformanceCollectionHint);
            }

            else
            {
                vm.ConfigPerformanceLabel = Strings.GetString(Strings.StringIndex.ConfigurationPerformanceSelectionPageInformation);
                vm.ConfigPerformanceDescLabel = Strings.GetString(Strings.StringIndex.ConfigurationPerformanceLearnMoreTitle);

            }
            // The chosen texts are copied directly onto the panel's label and text block.
            Panel.ConfigPerformanceLabel.Content = vm.ConfigPerformanceLabel;
            Panel.ConfigPerformanceDescLabel.Text = vm.ConfigPerformanceDescLabel;
        }

        /// <summary>
        /// True only for VMAX_1_2, VMAX_3 and PMAX_4. For example, Hitachi gives false, which
        /// leaves the checkbox unchecked by default.
        /// </summary>
        private bool IsPerformanceAvailable(CollectionType collectionType)
        {
            switch (collectionType)
            {
                case CollectionType.VMAX_1_2:
                case CollectionType.VMAX_3:
                case CollectionType.PMAX_4:
                    return true;
                default:
                    return false;
            }
        }
    }
}
