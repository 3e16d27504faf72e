/*
 * Builds the wizard screen where the user picks how results leave the collector: upload now, save
 * a kit file for later upload, or write a local spreadsheet. Each radio button's command calls
 * UploadOptionChanged, which marks that button selected and writes the matching save-file dialog
 * settings to shared state under "SaveFileOptions". Next stores the selected value under
 * "UploadOption", which the scan screen later reads to choose its writer. Cancel resets the whole
 * collector process.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Media.Imaging;
using DotNetPLog;
using SeltaRio.Controllers.Windows.Collectors.Kubernetes;
using SeltaRio.Controllers.Windows.Interfaces;
using SeltaRio.Models.Options;
using SeltaRio.Models.ViewModels.Collectors.Kubernetes;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Utility;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Enums;
using GartaTro.AssetType.Kubernetes.Config;
using GartaTro.AssetType.Kubernetes.Models;

namespace SeltaRio.Services.Windows.Collectors.Kubernetes
{
    public class UploadOptionsService : IService<UploadOptionsViewModel>
    {
        private UploadOptionsController _controller;
        private IStateManager _stateManager;

        public UploadOptionsService(UploadOptionsController controller, IStateManager stateManager)
        {
            this._controller = controller;
            this._stateManager = stateManager;
        }

        /// <summary>
        /// Creates a new view model on every call. Upload now is preselected, but SaveFileOptions
        /// is written only once a radio command fires, so if the user never clicks, that key is
        /// left unchanged.
        /// </summary>
        public UploadOptionsViewModel GetViewModel()
        {
            UploadOptionsViewModel viewModel = new UploadOptionsViewModel();
            viewModel.Title = "Upload Options";
            viewModel.Next = new ButtonObject(x => { GoNext(viewModel); });
            viewModel.Next.Text = "Next";
            viewModel.Cancel = new ButtonObject(x => { AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None, true, true); });
            viewModel.Cancel.Text = "Cancel";
            // Each button's command captures its own object, so a click passes exactly that button
            // to UploadOptionChanged.
            RadioButtonObject<CollectorRunOutputOptions> uploadNow = new RadioButtonObject<CollectorRunOutputOptions>();
            uploadNow.Text = "Upload my collection data to the GartaTro web portal automatically";
            uploadNow.Note = "The recommended procedure is to let GartaTro establish a secure (HTTP/SSL over TCP port 443) connection with the server and transmit your data to your GartaTro account in near real time.";
            uploadNow.Value = CollectorRunOutputOptions.UploadNow;
            uploadNow.SetCommand(x => { UploadOptionChanged(viewModel, uploadNow); });
            viewModel.SelectedObject = uploadNow;
            RadioButtonObject<CollectorRunOutputOptions> uploadlater = new RadioButtonObject<CollectorRunOutputOptions>();
            uploadlater.Text = "I will upload later (requires upload of\u00A0generated SIOKIT file)";
            uploadlater.Note = "GartaTro will save your data to an SIOKIT file. In this mode, the collector will not attempt any outbound connection. After the collection process completes, you can upload the SIOKIT through the collector or through the web portal.";
            uploadlater.Value = CollectorRunOutputOptions.UploadKit;
            uploadlater.SetCommand(x => { UploadOptionChanged(viewModel, uploadlater); });
            RadioButtonObject<CollectorRunOutputOptions> inventory = new RadioButtonObject<CollectorRunOutputOptions>();
            inventory.Text = "Inventory Mode: Writes data to a local Excel spreadsheet";
            inventory.Note = "Collects configuration and status information of Kubernetes clusters that will be written locally to an Excel file. No performance data will be collected in inventory mode.";
            inventory.Value = CollectorRunOutputOptions.InventoryMode;
            inventory.SetCommand(x => { UploadOptionChanged(viewModel, inventory); });

            viewModel.UploadNow = uploadNow;
            viewModel.UploadLater = uploadlater;
            viewModel.Inventory = inventory;

            return viewModel;
        }

        /// <summary>
        /// Each call overwrites SaveFileOptions, so picking upload now after a file option stores
        /// null and drops the earlier dialog settings. The suggested file name is the collection
        /// type's enum name plus the extension; with no CollectionType in state it is built from
        /// CollectionType.None.
        /// </summary>
        private void UploadOptionChanged(UploadOptionsViewModel viewModel, RadioButtonObject<CollectorRunOutputOptions> radioButton)
        {
            viewModel.SelectedObject = radioButton;
            SaveFileOptions options = null;
            var currentCollectionType = CollectionType.None;
            if (_stateManager.Contains<CollectionType>("CollectionType"))
            {
                currentCollectionType = _stateManager.Get<CollectionType>("CollectionType");
            }
            if (radioButton.Value == CollectorRunOutputOptions.InventoryMode)
            {
                options = new SaveFileOptions
                {
                    Title = Strings.GetString(Strings.StringIndex.SaveKitWindowCaption),
                    FileName = $"{currentCollectionType}.xlsx",
                    Icon = new BitmapImage(new System.Uri("pack://application:,,,/SeltaRio;component/Resources/InventoryIcon.png")),
                    NextButtonText = Strings.GetString(Strings.StringIndex.CreateFileButton)
                };
                
            }
            else if (radioButton.Value == CollectorRunOutputOptions.UploadKit)
            {
                // Uses literal caption and button text, whereas the spreadsheet branch reads them
                // from the string table.
                options = new SaveFileOptions
                {
                    Title = "Save your SIOKIT File",
                    FileName = $"{currentCollectionType}.siokit",
                    Icon = new BitmapImage(new System.Uri("pack://application:,,,/SeltaRio;component/Resources/SIOKITIcon.png")),
                    NextButtonText = "Create File"
                };
            }
            //options will only be created for inventoryMode and uploadKit
            _stateManager.Add("SaveFileOptions", options);
        }

        /// <summary>
        /// Stores the choice before navigating so the next screens can read it; the flag given to
        /// the controller is true for both file-producing choices and false only for upload now.
        /// </summary>
        void GoNext(UploadOptionsViewModel viewModel)
        {
            _stateManager.Add<CollectorRunOutputOptions>("UploadOption", viewModel.SelectedObject.Value);
            _controller.GoNext(viewModel.SelectedObject.Value != CollectorRunOutputOptions.UploadNow, null);
        }
    }
}
