/*
 * Drives the screen where the user picks a storage array ID, and from that pick decides which
 * storage family the collection continues as. GetViewModel fills the texts and wires the next,
 * cancel and back commands. SymIdSelected must run before Next is pressed, because it records the
 * chosen array's product type in a field that GoNext branches on. GoNext sets the layout header
 * and support hyperlink, writes the chosen collection type into AppRunner settings and into the
 * StateManager under "SelectedAssetType", then advances the controller. Back clears the ID list
 * and removes the "SelectedSymId" entry that SymIdSelected stored.
 */
using DotNetPLog;
using SeltaRio.Controllers.Collectors;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Models.ViewModels.Entities;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.Classes;
using SeltaRio.Utility.Enums;
using GartaTro.AssetType.PowerMax.Helpers;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using SeltaRio.Controllers.Windows.Collectors;

namespace SeltaRio.Services.Windows.Collectors
{
    public class SymIdAndFamilySelectionService : BaseModalService<SymIdAndFamilySelectionController, SymIdSelectionViewModel>
    {
        /// <summary>
        /// Holds the model across calls, so GetViewModel, GoNext and SymIdSelected all act on the
        /// same instance.
        /// </summary>
        private SymIdSelectionViewModel viewModel;
        private readonly StateManager _stateManager;
        private readonly CollectorProcessController _collectorProcessController;
        /// <summary>
        /// Set only by SymIdSelected; until then it keeps its default value, which GoNext handles
        /// in its final else branch.
        /// </summary>
        private PowerMaxProductType SelectedPowerMaxProductType;
        /// <summary>
        /// Support pages: the first goes into the screen's paragraph text, and the other three are
        /// picked by GoNext for the legacy, VMAX3 and PowerMax 4 families.
        /// </summary>
        private const string GartaTroSupportLink = "https://support.vendor.example/hc/en-us/sections/360012123713-Knowledge-Base";
        private const string GartaTroSupportLinkForLegacy = "https://support.vendor.example/hc/en-us/articles/360058256514";
        private const string GartaTroSupportLinkForVmax3 = "https://support.vendor.example/hc/en-us/articles/360046552413-VMAX-3-PowerMax-Performing-a-Profile";
        private const string GartaTroSupportLinkForPmax4 = "https://support.vendor.example/hc/en-us/articles/16179577740059";
        public SymIdAndFamilySelectionService(SymIdAndFamilySelectionController controller, StateManager stateManager, CollectorProcessController collectorProcessController)
        {
            _controller = controller;
            _stateManager = stateManager;
            _collectorProcessController = collectorProcessController;
        }

        public SymIdSelectionViewModel GetViewModel()
        {
            // A fresh model is built only for the VMAXPowerMax collection type; for any other type
            // the field keeps the model from an earlier call.
            if (AppRunner.Settings.CurrentCollectionType == CollectionType.VMAXPowerMax)
            {
                viewModel = GetVMAXViewModel();
            }

            viewModel.BackButtonText = $"{Strings.GetString(Strings.StringIndex.BACK)}";
            viewModel.CancelButtonText = $"{Strings.GetString(Strings.StringIndex.CANCEL)}";
            viewModel.NextButtonText = $"{Strings.GetString(Strings.StringIndex.NEXT)}";

            // GoNext receives the same model and controller held in the fields.
            viewModel.NextButtonAction = new RelayCommand((x) => GoNext(viewModel, _controller));
            viewModel.CancelButtonAction = new RelayCommand(x => AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None));

            // Back is offered only when the current type is VMAX_3, which GoNext sets for VMAX3
            // arrays.
            viewModel.CanGoBack = AppRunner.Settings.CurrentCollectionType == CollectionType.VMAX_3;
            // Clearing the list and the stored selection before going back means a later return to
            // this screen starts with no array chosen.
            viewModel.BackAction = x =>
                                        {
                                            viewModel.SymIdList.Clear();
                                            _stateManager.Remove("SelectedSymId");
                                            _controller.GoBack();
                                        };

            // The first lambda enables the command only while the back text is non-empty; because
            // BackAction was just assigned, it is the action passed rather than the plain GoBack
            // fallback.
            viewModel.BackButtonAction = new RelayCommand(
                x => !string.IsNullOrEmpty(viewModel.BackButtonText),
                viewModel.BackAction != null ? viewModel.BackAction : x => _controller.GoBack()
            );

            return viewModel;
        }

        private SymIdSelectionViewModel GetVMAXViewModel()
        {
            return new SymIdSelectionViewModel()
            {
                HeaderText = Strings.GetString(Strings.StringIndex.SELECT_DATA_DEVICE_ID),
                ParagraphOneText = string.Format(Strings.GetString(Strings.StringIndex.SOME_STORAGE_WE_CANNOT_COLLECT_PERFORMANCE), GartaTroSupportLink),
                ColumnOneText = Strings.GetString(Strings.StringIndex.SYM_ID),
                ColumnTwoText = Strings.GetString(Strings.StringIndex.VMAX_LIST_COL_2),
                SymIdList = new ObservableCollection<VMAXFileValidationResultViewModel>()
            };
        }

        /// <summary>
        /// The selected product type picks one of three branches. For example, a VMax3Type array
        /// sets the POWERMAX step-2 header, the VMAX3 support link and CollectionType.VMAX_3. Any
        /// type other than VMax3000Type or VMax3Type falls through to PMAX_4.
        /// </summary>
        private void GoNext(SymIdSelectionViewModel viewModel, SymIdAndFamilySelectionController _controller)
        {
            var supportText = Strings.GetString(Strings.StringIndex.OPTICS_SUPPORT);
            // VMax3000Type maps to the legacy VMAX_1_2 collection type and uses a header without
            // the step count.
            if (SelectedPowerMaxProductType == PowerMaxProductType.VMax3000Type)
            {
                _collectorProcessController.BaseCollectorLayout.HeaderText.Text = Strings.GetString(Strings.StringIndex.INPUT_FILE_SELECTION);
                _collectorProcessController.BaseCollectorLayout.AddHyperlinkText(ref _collectorProcessController.BaseCollectorLayout.supportText, string.Format(Strings.GetString(Strings.StringIndex.HYPERLINK_CONTAINING_TEXT), GartaTroSupportLinkForLegacy, supportText));

                //Set CurrentCollectionType for deprecated VMAX
                AppRunner.Settings.CurrentCollectionType = CollectionType.VMAX_1_2;
                // The settings value is written first, so the state entry stores the newly chosen
                // type.
                _stateManager.Add("SelectedAssetType", AppRunner.Settings.CurrentCollectionType);
            }
            else if (SelectedPowerMaxProductType == PowerMaxProductType.VMax3Type)
            {
                _collectorProcessController.BaseCollectorLayout.HeaderText.Text = Strings.GetString(Strings.StringIndex.STEP_2_OF_3_INPUT_FILE_SELECTION_POWERMAX);
                _collectorProcessController.BaseCollectorLayout.AddHyperlinkText(ref _collectorProcessController.BaseCollectorLayout.supportText, string.Format(Strings.GetString(Strings.StringIndex.HYPERLINK_CONTAINING_TEXT), GartaTroSupportLinkForVmax3, supportText));

                //Set CurrentCollectionType for VMAX3
                AppRunner.Settings.CurrentCollectionType = CollectionType.VMAX_3;
                _stateManager.Add("SelectedAssetType", AppRunner.Settings.CurrentCollectionType);

            }
            else
            {
                _collectorProcessController.BaseCollectorLayout.HeaderText.Text = Strings.GetString(Strings.StringIndex.STEP_2_OF_3_INPUT_FILE_SELECTION);
                _collectorProcessController.BaseCollectorLayout.AddHyperlinkText(ref _collectorProcessController.BaseCollectorLayout.supportText, string.Format(Strings.GetString(Strings.StringIndex.HYPERLINK_CONTAINING_TEXT), GartaTroSupportLinkForPmax4, supportText));

                //Set CurrentCollectionType for PMAX
                AppRunner.Settings.CurrentCollectionType = CollectionType.PMAX_4;
                _stateManager.Add("SelectedAssetType", AppRunner.Settings.CurrentCollectionType);
            }
            // Advancing only after settings and state are updated lets the next step read the new
            // collection type.
            _controller.GoNext();
        }

        /// <summary>
        /// Select the SYM Id on the screen.
        /// </summary>
        /// <param name="powerMaxSid"></param>
        public void SymIdSelected(PowerMaxSid powerMaxSid)
        {
            // Recorded here so GoNext can choose the family later.
            SelectedPowerMaxProductType = powerMaxSid.SupportedPowerMaxType;
            viewModel.SelectedSymID = powerMaxSid.Sid;
            powerMaxSid.IsSelected = true;
            // Stores the matching entry from SymIdList, not the PowerMaxSid passed in; if no
            // entry's SymId value equals the Sid, FirstOrDefault stores null.
            _stateManager.Add("SelectedSymId", viewModel.SymIdList.FirstOrDefault(x => x.SymId.Value == powerMaxSid.Sid));
        }
    }
}
