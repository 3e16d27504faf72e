/*
 * Lets the user pick one storage array from the list stored under "AssetArrays". The pick is
 * recorded as gather options under "Options" before the wizard moves on. The view model is created
 * once in the constructor, and LoadViewModel must run to fill its list. GetViewModel wires the
 * Back, Next and Cancel commands, replacing them on each call.
 */
using System.Linq;
using GartaTro.Collector.Common.Helper;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controllers.Windows.Interfaces;
using SeltaRio.Models.Commands;
using SeltaRio.Models.Entities;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Utility.Enums;
using GartaTro.AssetType.Compellent.Config;

namespace SeltaRio.Services.Collectors.Common
{
    public class ArraySelectionService : IService<ArraySelectionViewModel>
    {
        private readonly ArraySelectionController _controller;
        private readonly IStateManager _stateManager;
        private readonly ArraySelectionViewModel _viewModel;

        public ArraySelectionService(ArraySelectionController controller, IStateManager stateManager)
        {
            Enforce.NotNull(controller, nameof(controller));
            Enforce.NotNull(stateManager, nameof(stateManager));

            _controller = controller;
            _stateManager = stateManager;

            _viewModel = new ArraySelectionViewModel
            {
                Title = "Available SCs"
            };
        }

        public void LoadViewModel()
        {
            // Reads state each time it runs, so a repeated call picks up a list replaced in the
            // meantime.
            _viewModel.ScArrays = _stateManager.Get<List<ArraySelectionInformation>>("AssetArrays");
        }

        public ArraySelectionViewModel GetViewModel()
        {
            _viewModel.BackButtonAction = new RelayCommand(x => _controller.GoBack());
            _viewModel.NextButtonAction = new RelayCommand(x => GoNext(_viewModel));
            _viewModel.CancelButtonAction = new RelayCommand(x => Cancel());

            return _viewModel;
        }
        
        private void GoNext(ArraySelectionViewModel viewModel)
        {
            if (!viewModel.ScArrays.Any(x => x.IsSelected))
            {
                return;
            }

            StoreSelectedArray(viewModel);

            // The options are stored before navigation so the next step can read them.
            _controller.GoNext(true, _controller);
        }

        private void StoreSelectedArray(ArraySelectionViewModel viewModel)
        {
            // If several entries are flagged IsSelected, the first one wins; its serial number
            // becomes the instance id in the gather options.
            var selectedArray = viewModel.ScArrays.FirstOrDefault(x => x.IsSelected);

            var compellentGatherOptions = new CompellentGatherOptions
            {
                ScInstanceId = selectedArray.ScSerialNumber
            };

            _stateManager.Add("Options", compellentGatherOptions);
        }

        private void Cancel()
        {
            AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None);
        }
    }
}
