/*
 * Builds the output-option screen shared by collector types. Option one uploads now and option two
 * creates a package; a third, inventory option appears only for AWS, Azure and Discovery
 * collections. The collection type read from state decides which options are enabled, which is
 * preselected and whether Back is allowed. Next stores the chosen option under "UploadOption" and
 * moves on, while Cancel resets the wizard.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using DotNetPLog;
using static DotNetPLog.Strings;
using SeltaRio.Models.ViewModels.Collectors.Workloads;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controllers.Windows.Interfaces;
using SeltaRio.Models.Commands;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Utility.Enums;
using System.Windows;
using SeltaRio.Utility.CustomObjects;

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
            // CanGoBack starts false and becomes true only once the collection type is read and is
            // not Discovery.
            var viewModel = new OptionSelectionViewModel
            {
                Title = Strings.GetString(StringIndex.UploadOptions),
                HeaderText = Strings.GetString(StringIndex.OutputOptionsHeaderText),
                HintText = Strings.GetString(StringIndex.UploadOptionsHintText),
                
                BackButtonText = Strings.GetString(StringIndex.Back),
                NextButtonText = Strings.GetString(StringIndex.Next),

                OptionOneLabel = Strings.GetString(StringIndex.UploadDataOption),
                OptionOneNotes = Strings.GetString(StringIndex.UploadDataOptionNotes),

                OptionTwoLabel = Strings.GetString(StringIndex.CreatePackageOption),
                OptionTwoNotes = Strings.GetString(StringIndex.CreatePackageOptionNotes),
                
                CanGoBack = false
            };

            // Upload now is the default choice; SetInventoryOption may replace it.
            viewModel.RunOption = new NotifyObject<CollectorRunOutputOptions>
            {
                Value = CollectorRunOutputOptions.UploadNow
            };

            SetInventoryOption(viewModel);

            viewModel.BackButtonAction = new RelayCommand(x => _controller.GoBack());
            // Next reads the controller's ViewModel rather than the local built here.
            viewModel.NextButtonAction = new RelayCommand(x => GoNext(_controller.ViewModel));
            viewModel.CancelButtonAction = new RelayCommand(x => Cancel());

            return viewModel;
        }
        /// <summary>
        /// True only for the three inventory-capable types; every other type returns false.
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
            // Collapsed by default; only the inventory branch makes it visible.
            viewModel.IsOptionThreeVisible = Visibility.Collapsed;

            // If reading CollectionType throws, the empty catch keeps the defaults set so far:
            // option three collapsed, Back disabled and upload now selected.
            try
            {
                CollectionType type = _stateManager.Get<CollectionType>("CollectionType");
                if(type != CollectionType.Discovery)
                {
                    viewModel.CanGoBack = true;
                }
                if (IsInventoryEnabled(type))
                {
                    viewModel.IsOptionThreeVisible = Visibility.Visible;
                    // Replaced right below, since the inner check covers the same three types. AWS
                    // and Azure end with PackageWithSPredictInventoryMode, Discovery with
                    // CreatePackageWithDpredictInventoryMode.
                    viewModel.InventoryModeLabel = Strings.GetString(StringIndex.InventoryOnly);

                    if (type == CollectionType.AWS ||
                        type == CollectionType.Azure ||
                        type == CollectionType.Discovery)
                    {
                        viewModel.InventoryModeLabel = Strings.GetString(StringIndex.PackageWithSPredictInventoryMode);

                        if (type == CollectionType.Discovery)
                        {
                            viewModel.InventoryModeLabel = Strings.GetString(StringIndex.CreatePackageWithDpredictInventoryMode);
                        }
                        
                        viewModel.InventoryModeNotes = GetInventoryModeDescription(type);

                        // AWS and Azure keep all three options selectable with upload now
                        // preselected.
                        if (type == CollectionType.AWS || type == CollectionType.Azure)
                        {
                            viewModel.IsOptionOneEnabled = true;
                            viewModel.IsOptionTwoEnabled = true;
                            viewModel.IsOptionThreeEnabled = true;
                            viewModel.RunOption = new NotifyObject<CollectorRunOutputOptions>
                            {
                                Value = CollectorRunOutputOptions.UploadNow
                            };
                        }
                        else
                        {
                            // Discovery enables only the inventory option and preselects it, so
                            // InventoryMode is its only choice.
                            viewModel.IsOptionOneEnabled = false;
                            viewModel.IsOptionTwoEnabled = false;
                            viewModel.IsOptionThreeEnabled = true;

                            viewModel.RunOption = new NotifyObject<CollectorRunOutputOptions>
                            {
                                Value = CollectorRunOutputOptions.InventoryMode
                            };
                        }
                    }
                }
            }
            catch (Exception) { }

        }


        private string GetInventoryModeDescription(CollectionType collectionType)
        {
            // Types outside the three cases leave the index at 0; SetInventoryOption calls this
            // only for those three.
            StringIndex stringIndex = 0;
            switch (collectionType)
            {
                case CollectionType.AWS:
                    stringIndex = StringIndex.AWSInventoryModeNotes;
                    break;
                case CollectionType.Azure:
                    stringIndex = StringIndex.AzureInventoryModeNotes;
                    break;
                case CollectionType.Discovery:
                    stringIndex = StringIndex.DPredictInventoryModeNotes;
                    break;
            }
            return Strings.GetString(stringIndex);
        }

        private void Cancel()
        {
            AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None);
        }

        private void GoNext(OptionSelectionViewModel viewModel)
        {
            // Stored before navigation so later screens can read "UploadOption". The flag passed
            // to GoNext is false only for upload now and true for package or inventory.
            _stateManager.Add("UploadOption", viewModel.RunOption.Value);
            _controller.GoNext(viewModel.RunOption.Value != CollectorRunOutputOptions.UploadNow, _controller);
        }
    }
}
