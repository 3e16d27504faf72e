/*
 * Drives the array-selection screen of a collector wizard with one view model reused for its whole
 * life. LoadViewModel fills the array list from the state manager under StateKeys.AssetArrays, and
 * GetViewModel wires Back, Next and Cancel to the controller. Next advances only when at least one
 * array is ticked. It then stores a CompellentGatherOptions holding the first selected array's
 * serial number under StateKeys.Options for later steps. GoNext reads ScArrays, which only
 * LoadViewModel sets, so LoadViewModel has to run before Next is clicked.
 */
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controllers.Windows.Interfaces;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Collectors.State;
using GartaTro.Collector.Common.Helper;
using SeltaRio.Utility.Enums;
using System.Collections.Generic;
using GartaTro.AssetType.Compellent.Config;
using System.Linq;
using SeltaRio.Models.Entities;

namespace SeltaRio.Services.Collectors.Common
{
    public class ArraySelectionService : IService<ArraySelectionViewModel>
    {
        private readonly ArraySelectionController _controller;
        private readonly IStateManager _stateManager;
        private readonly ArraySelectionViewModel _viewModel;

        public ArraySelectionService(
            ArraySelectionController controller, 
            IStateManager stateManager
            )
        {
            Enforce.NotNull(controller, nameof(controller));
            Enforce.NotNull(stateManager, nameof(stateManager));

            _controller = controller;
            _stateManager = stateManager;
            // The view model is built once here, so every GetViewModel call hands out this same
            // instance with its fixed title.
            _viewModel = new ArraySelectionViewModel()
            {
                Title = "Available SCs"
            };                
        }

        public void LoadViewModel()
        {
            _viewModel.ScArrays = _stateManager.Get<List<ArraySelectionInformation>>(StateKeys.AssetArrays);
        }

        public ArraySelectionViewModel GetViewModel()
        {
            // The commands are created again on each call and replace the ones already on the
            // shared view model.
            _viewModel.BackButtonAction = new RelayCommand(x => _controller.GoBack());
            _viewModel.NextButtonAction = new RelayCommand(x => GoNext(_viewModel));
            _viewModel.CancelButtonAction = new RelayCommand(x => Cancel());

            return _viewModel;
        }

        private void GoNext(ArraySelectionViewModel viewModel)
        {
            // With nothing selected the click is ignored, and the wizard stays on this screen.
            if (!viewModel.ScArrays.Any(x => x.IsSelected))
            {
                return;
            }

            StoreSelectedArray(viewModel);
            _controller.GoNext(true, _controller);
        }

        private void StoreSelectedArray(ArraySelectionViewModel viewModel)
        {
            // If several arrays are ticked, only the first in list order is stored.
            var selected = viewModel.ScArrays.FirstOrDefault(x => x.IsSelected);

            var options = new CompellentGatherOptions
            {
                ScInstanceId = selected.ScSerialNumber
            };

            _stateManager.Add(StateKeys.Options, options);
        }

        private void Cancel()
        {
            // Cancelling resets the whole collector process with no output, flagged as a known
            // cancellation.
            AppRunner.ResetCollectorProcess(
                CollectorRunOutputOptions.None,
                isCancelled: true,
                known: true);
        }
    }
}
