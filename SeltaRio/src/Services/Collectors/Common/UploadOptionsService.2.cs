/*
 * Builds the upload-options screen. GetViewModel creates a fresh view model with localized labels
 * that defaults to UploadNow with Back disabled. SetInventoryOption then adjusts that view model
 * by the collection type held in state. For AWS and Azure a third, inventory option appears and
 * all three options are enabled with UploadNow chosen. For Discovery only the third option,
 * labelled as metadata collection, is enabled and InventoryMode is preselected. Next stores the
 * chosen run option under StateKeys.UploadOption and tells the controller to advance, passing
 * whether the choice differs from UploadNow.
 */
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controllers.Windows.Interfaces;
using SeltaRio.Models.Commands;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Utility.Enums;
using System;
using System.Windows;
using DotNetPLog;

namespace SeltaRio.Services.Collectors.Common
{
    public class UploadOptionsService : IService<OptionSelectionViewModel>
    {
        private readonly UploadOptionsController _controller;
        private readonly IStateManager _stateManager;

        public UploadOptionsService(UploadOptionsController controller, IStateManager stateManager)
        {
            _controller = controller;
            _stateManager = stateManager;
        }

        public OptionSelectionViewModel GetViewModel()
        {
            var viewModel = new OptionSelectionViewModel
            {
                Title = Strings.GetString(Strings.StringIndex.PDT2101_UPLOAD_OPTIONS_SCREEN_TITLE),
                HeaderText = Strings.GetString(Strings.StringIndex.PDT201_SELECT_COLLECTION_OPTION_LABEL),
                HintText = Strings.GetString(Strings.StringIndex.PDT202_FEATURE_TOGGLE_DESCRIPTION),
                BackButtonText = Strings.GetString(Strings.StringIndex.PDT702_BACK_BUTTON_TEXT_LABEL),
                NextButtonText = Strings.GetString(Strings.StringIndex.PDT704_NEXT_BUTTON_TEXT_LABEL),
                OptionOneLabel = Strings.GetString(Strings.StringIndex.PDT2111_UPLOAD_OPTION_ONE_LABEL),
                OptionOneNotes = Strings.GetString(Strings.StringIndex.PDT2112_UPLOAD_OPTION_ONE_NOTES),
                OptionTwoLabel = Strings.GetString(Strings.StringIndex.PDT2121_UPLOAD_OPTION_TWO_LABEL),
                OptionTwoNotes = Strings.GetString(Strings.StringIndex.PDT2122_UPLOAD_OPTION_TWO_NOTES),
                CanGoBack = false,
                RunOption = new Models.ViewModels.Collectors.Shared.NotifyObject<CollectorRunOutputOptions>
                {
                    Value = CollectorRunOutputOptions.UploadNow
                }
            };
            // This must run after the initializer, because it overwrites CanGoBack, RunOption and
            // the option flags set there.
            SetInventoryOption(viewModel);
            viewModel.BackButtonAction = new RelayCommand(x => _controller.GoBack());
            // Next reads the controller's ViewModel rather than this local instance, so the stored
            // choice comes from whatever object the controller holds when clicked.
            viewModel.NextButtonAction = new RelayCommand(x => GoNext(_controller.ViewModel));
            viewModel.CancelButtonAction = new RelayCommand(x => Cancel());

            return viewModel;
        }

        /// <summary>
        /// Only AWS, Azure and Discovery return true, and every other collection type returns
        /// false.
        /// </summary>
        public bool IsInventoryEnabled(CollectionType type)
        {
            if (type == CollectionType.AWS ||
                type == CollectionType.Azure ||
                type == CollectionType.Discovery)
            {
                return true;
            }

            return false;
        }

        private void SetInventoryOption(OptionSelectionViewModel viewModel)
        {
            // Option three starts collapsed. Any type not handled below, or a read from state that
            // throws, leaves it hidden.
            viewModel.IsOptionThreeVisible = Visibility.Collapsed;

            try
            {   
                // If Get throws, the empty catch keeps the initializer's defaults: Back disabled,
                // UploadNow chosen and option three collapsed.
                var collectionType  = _stateManager.Get<CollectionType>(StateKeys.CollectionType);
                // Back stays disabled only for Discovery and is enabled for every other stored
                // type.
                if (collectionType != CollectionType.Discovery)
                    viewModel.CanGoBack = true;

                if (IsInventoryEnabled(collectionType))
                {
                    viewModel.IsOptionThreeVisible = Visibility.Visible;
                    // This arrays label is replaced below, since the inner check admits the same
                    // three types as IsInventoryEnabled.
                    viewModel.InventoryModeLabel = Strings.GetString(Strings.StringIndex.PDT1457_ARRAYS);

                    if (collectionType == CollectionType.AWS ||
                        collectionType == CollectionType.Azure ||
                        collectionType == CollectionType.Discovery)
                    {
                        viewModel.InventoryModeLabel = Strings.GetString(Strings.StringIndex.PDT622_INVENTORY_MODE_LABEL);

                        // For Discovery the inventory label is replaced again, this time by the
                        // metadata collection label.
                        if (collectionType == CollectionType.Discovery)
                            viewModel.InventoryModeLabel = Strings.GetString(Strings.StringIndex.PDT2131_METADATA_COLLECTION_LABEL);

                        // The notes come from the type-specific hint, for example the probe
                        // metadata hint for Discovery.
                        viewModel.InventoryModeNotes = GetInventoryModeDescription(collectionType);                     

                        // AWS and Azure offer all three options with UploadNow preselected. The
                        // only other type reaching here is Discovery, which leaves only option
                        // three enabled and preselects InventoryMode.
                        if (collectionType == CollectionType.AWS ||
                            collectionType == CollectionType.Azure)
                        {
                            viewModel.IsOptionOneEnabled = true;
                            viewModel.IsOptionTwoEnabled = true;
                            viewModel.IsOptionThreeEnabled = true;
                            viewModel.RunOption = new Models.ViewModels.Collectors.Shared.NotifyObject<CollectorRunOutputOptions>
                            {
                                Value = CollectorRunOutputOptions.UploadNow
                            };
                        }
                        else
                        {
                            viewModel.IsOptionOneEnabled = false;
                            viewModel.IsOptionTwoEnabled = false;
                            viewModel.IsOptionThreeEnabled = true;
                            viewModel.RunOption = new Models.ViewModels.Collectors.Shared.NotifyObject<CollectorRunOutputOptions>
                            {
                                Value = CollectorRunOutputOptions.InventoryMode
                            };
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Maps the type to its hint string, so that Azure gives the PDT1451 hint. Any other type
        /// keeps the enum's default value when the string is looked up.
        /// </summary>
        private string GetInventoryModeDescription(CollectionType collectionType)
        {
            var stringIndex = new Strings.StringIndex();
            switch (collectionType)
            {
                case CollectionType.AWS:
                    stringIndex = Strings.StringIndex.PDT1441_ARRAY_LIST_HINT;
                    break;
                case CollectionType.Azure:
                    stringIndex = Strings.StringIndex.PDT1451_ARRAY_LIST_HINT;
                    break;
                case CollectionType.Discovery:
                    stringIndex = Strings.StringIndex.PDT2132_PROBE_METADATA_COLLECTION_HINT;
                    break;
                default:
                    break;
            }
            return Strings.GetString(stringIndex);
        }

        private void Cancel()
        {
            AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None, isCancelled: true, known: true);
        }

        private void GoNext(OptionSelectionViewModel viewModel)
        {
            // The choice is stored before navigating, so the next screen can read it from state.
            _stateManager.Add(StateKeys.UploadOption, viewModel.RunOption.Value);

            // The flag is true for any choice other than UploadNow. For example, InventoryMode
            // passes true and UploadNow passes false.
            _controller.GoNext(viewModel.RunOption.Value != CollectorRunOutputOptions.UploadNow, _controller);
        }
    }

}
