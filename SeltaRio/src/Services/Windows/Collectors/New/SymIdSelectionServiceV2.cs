/*
 * Builds the view model for a page where the user picks one ID from a list of validation results,
 * then turns that pick into gather options. GetViewModel wires the Back, Next and Cancel commands,
 * and Next runs GoNext. GoNext writes the options into the shared StateManager and then asks the
 * controller to advance. The button lambdas read the viewModel field, not a local, so they act on
 * the view model built by the latest GetViewModel call.
 */
using DotNetPLog;
using SeltaRio.Controllers.Collectors;
using SeltaRio.Controllers.Windows.Collectors.New;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Models.ViewModels.Entities;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.Enums;
using GartaTro.AssetType.PowerMax.Config;
using System;
using System.Collections.ObjectModel;
using Newtonsoft.Json.Linq;

namespace SeltaRio.Services.Windows.Collectors.New
{
    public class SymIdSelectionServiceV2 : BaseModalService<SymIdSelectionV2Controller, SymIdSelectionViewModel>
    {
        private SymIdSelectionViewModel viewModel;
        private readonly StateManager _stateManager;
        /// <summary>
        /// Passed to string.Format as the single argument that fills the first paragraph's text.
        /// </summary>
        private const string GartaTroSupportLinkForVmaxLegacy = "https://support.collector.example/articles/360058256514";

        public SymIdSelectionServiceV2(SymIdSelectionV2Controller controller, StateManager stateManager)
        {
            _stateManager = stateManager;
            // Navigation runs through this controller: Back calls GoBack on it and GoNext advances
            // through it.
            _controller = controller;
        }

        /// <summary>
        /// The controller parameter is used only to reset the layout header on Back; all page
        /// navigation goes through _controller instead.
        /// </summary>
        public SymIdSelectionViewModel GetViewModel(CollectorProcessController controller)
        {
            viewModel = new SymIdSelectionViewModel
            {
                BackButtonText = Strings.GetString(Strings.StringIndex.BackButtonText),
                CancelButtonText = Strings.GetString(Strings.StringIndex.TenantInfoCancelButtonText),
                NextButtonText = Strings.GetString(Strings.StringIndex.NextButtonText),
                HeaderText = Strings.GetString(Strings.StringIndex.VmaxLegacySelectSymIDHeaderMessage),
                ParagraphOneText = string.Format(Strings.GetString(Strings.StringIndex.VmaxLegacySelectSymIDParagraphOneV2Message), GartaTroSupportLinkForVmaxLegacy),
                ColumnOneText = Strings.GetString(Strings.StringIndex.ListHeaderSymId),
                ColumnTwoText = Strings.GetString(Strings.StringIndex.ListHeaderOutcome),
                SymIdList = new ObservableCollection<VMAXFileValidationResultViewModel>(),
                BackAction = (x) =>
                {
                    controller.BaseCollectorLayout.HeaderText.Text = Strings.GetString(Strings.StringIndex.SeltaRioHeaderMessage);
                    viewModel.SymIdList.Clear();
                    _controller.GoBack();
                },
            };

            viewModel.NextButtonAction = new RelayCommand((x) =>
            {
                GoNext(viewModel);
            });

            viewModel.CancelButtonAction = new RelayCommand((x) => {
                AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None, true, true);
            });

            viewModel.CanGoBack = CanGoBack(AppRunner.Settings.CurrentCollectionType);

            Action<object> backButtonAction = x => {
                _controller.GoBack();
            };
            // BackAction is always set in the initializer above, so this check always replaces the
            // plain GoBack default with the action that also resets the header and clears the
            // list.
            if (viewModel.BackAction != null)
            {
                backButtonAction = viewModel.BackAction;
            }
            // The command can execute only while BackButtonText is non-empty.
            viewModel.BackButtonAction = new RelayCommand(
                x => !string.IsNullOrEmpty(viewModel.BackButtonText),
                backButtonAction);

            return viewModel;
        }

        /// <summary>
        /// True only for VMAX_1_2, VMAX_3 and PMAX_4; any other collection type yields false.
        /// </summary>
        private bool CanGoBack(CollectionType type)
        {
            switch (type)
            {
                case CollectionType.VMAX_1_2:
                case CollectionType.VMAX_3:
                case CollectionType.PMAX_4:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Store the selected Symmetrix ID in the gather options and go to next page
        /// </summary>
        /// <param name="viewModel">View model holding the selected Symmetrix ID</param>
        private void GoNext(SymIdSelectionViewModel viewModel)
        {
            // The single selected ID goes into a one-element array; a null selection gives an
            // array holding null.
            PowerMaxGatherOptions options = new PowerMaxGatherOptions
            {
                SelectedSids = new[] { viewModel.SelectedSymID },
            };

            // Json.NET converts the options to a JObject, which is stored under the Options key.
            _stateManager.Add("Options", JObject.FromObject(options));

            // For VMAX_1_2 the ID is also saved in the settings data context and the controller
            // advances with true; every other asset type uses the parameterless GoNext.
            if(_stateManager.Get<CollectionType>("SelectedAssetType") == CollectionType.VMAX_1_2)
            {
                AppRunner.Settings.AddOrUpdateToDataContext<string>("VMaxLegacy_SelectedSymId", viewModel.SelectedSymID);
                _controller.GoNext(true);
                return;
            }

            _controller.GoNext();
        }
    }
}
