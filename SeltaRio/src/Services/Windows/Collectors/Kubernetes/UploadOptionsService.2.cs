/*
 * Builds the upload-options page, which offers live upload, a SIOKIT file or an Excel inventory as
 * radio choices, with live upload selected at start. Choosing an option stores matching save-file
 * settings in shared state. Next stores the selected option under the UploadOption key and then
 * moves the controller on; ScanService reads that key to pick its output consumer and completion
 * state.
 */
using System;
using DotNetPLog;
using SeltaRio.Controllers.Windows.Collectors.Kubernetes;
using SeltaRio.Controllers.Windows.Interfaces;
using SeltaRio.Models.Options;
using SeltaRio.Models.ViewModels.Collectors.Kubernetes;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Utility;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Enums;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Media.Imaging;

namespace SeltaRio.Services.Windows.Collectors.Kubernetes
{
    public class UploadOptionsService : IService<UploadOptionsViewModel>
    {
        private UploadOptionsController _controller;
        private IStateManager _stateManager;

        public UploadOptionsService(UploadOptionsController controller, IStateManager stateManager)
        {
            _controller = controller;
            _stateManager = stateManager;
        }

        /// <summary>
        /// Each call builds a new model. The button and radio commands close over it, so they act
        /// on the instance they were created with.
        /// </summary>
        public UploadOptionsViewModel GetViewModel()
        {
            UploadOptionsViewModel viewModel = new UploadOptionsViewModel();
            viewModel.Title = "Upload Options";
            viewModel.Next = new ButtonObject((object x) => GoNext(viewModel)) { Text = "Next" };
            // Cancel resets the collector process with output option None.
            viewModel.Cancel = new ButtonObject((object x) => AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None, true, true)) { Text = "Cancel" };
            RadioButtonObject<CollectorRunOutputOptions> uploadNow = new RadioButtonObject<CollectorRunOutputOptions>
            {
                Text = "Upload my collection data to the GartaTro web portal automatically",
                Note = "The recommended procedure is to let GartaTro establish a secure (HTTP/SSL over TCP port 443) connection with the server and transmit your data to your GartaTro account in near real time.",
                Value = CollectorRunOutputOptions.UploadNow
            };
            uploadNow.SetCommand((object x) => UploadOptionChanged(viewModel, uploadNow));
            // Live upload is preselected by assignment only, so UploadOptionChanged does not run
            // and no SaveFileOptions entry is stored until a radio command fires.
            viewModel.SelectedObject = uploadNow;
            RadioButtonObject<CollectorRunOutputOptions> uploadlater = new RadioButtonObject<CollectorRunOutputOptions>
            {
                Text = "I will upload later (requires upload of\u00A0generated SIOKIT file)",
                Note = "GartaTro will save your data to an SIOKIT file. In this mode, the collector will not attempt any outbound connection. After the collection process completes, you can upload the SIOKIT through the collector or through the web portal.",
                Value = CollectorRunOutputOptions.UploadKit
            };
            uploadlater.SetCommand((object x) => UploadOptionChanged(viewModel, uploadlater));

            RadioButtonObject<CollectorRunOutputOptions> inventory = new RadioButtonObject<CollectorRunOutputOptions>
            {
                Text = "Inventory Mode: Writes data to a local Excel spreadsheet",
                Note = "Collects configuration and status information of Kubernetes clusters that will be written locally to an Excel file. No performance data will be collected in inventory mode.",
                Value = CollectorRunOutputOptions.InventoryMode
            };
            inventory.SetCommand((object x) => UploadOptionChanged(viewModel, inventory));
            viewModel.UploadNow = uploadNow;
            viewModel.UploadLater = uploadlater;
            viewModel.Inventory = inventory;
            return viewModel;
        }

        /// <summary>
        /// Each change overwrites the SaveFileOptions entry, and choosing live upload stores null,
        /// clearing settings from an earlier file choice. The default file name comes from the
        /// collection type in state, so with no stored type the Excel name is "None.xlsx".
        /// </summary>
        private void UploadOptionChanged(UploadOptionsViewModel viewModel, RadioButtonObject<CollectorRunOutputOptions> radioButton)
        {
            viewModel.SelectedObject = radioButton;
            SaveFileOptions saveFileOption = null;
            CollectionType collectionType = CollectionType.None;
            if (_stateManager.Contains<CollectionType>(Constants.CollectionType))
            {
                collectionType = _stateManager.Get<CollectionType>(Constants.CollectionType);
            }
            if (radioButton.Value == CollectorRunOutputOptions.InventoryMode)
            {
                saveFileOption = new SaveFileOptions
                {
                    Title = Strings.GetString(Constants.SaveYourExcelFileMessage),
                    FileName = string.Format("{0}.xlsx", collectionType),
                    Icon = new BitmapImage(new Uri("pack://application:,,,/SeltaRio;component/Resources/InventoryIcon.png")),
                    NextButtonText = Strings.GetString(Constants.CreateFile)
                };
            }
            else if (radioButton.Value == CollectorRunOutputOptions.UploadKit)
            {
                // The SIOKIT title and button text are literal strings, whereas the inventory
                // texts come from Strings.
                saveFileOption = new SaveFileOptions
                {
                    Title = "Save your SIOKIT File",
                    FileName = string.Format("{0}.siokit", collectionType),
                    Icon = new BitmapImage(new Uri("pack://application:,,,/SeltaRio;component/Resources/SIOKITIcon.png")),
                    NextButtonText = "Create File"
                };
            }
            _stateManager.Add(Constants.SaveFileOptions, saveFileOption);
        }

        /// <summary>
        /// Reads the selected radio's value, so a user who never changes the choice stores
        /// UploadNow. skipToIntro is false only for UploadNow and true for the SIOKIT and inventory
        /// options.
        /// </summary>
        private void GoNext(UploadOptionsViewModel viewModel)
        {
            _stateManager.Add(Constants.UploadOption, viewModel.SelectedObject.Value);
            _controller.GoNext(skipToIntro: !(viewModel.SelectedObject.Value == CollectorRunOutputOptions.UploadNow));
        }
    }
}
