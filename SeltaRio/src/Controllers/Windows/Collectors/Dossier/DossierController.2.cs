/*
 * Assembles the Dossier file-collection flow. It seeds a shared StateManager, builds five step
 * controllers over it, and adds their panels in order. It then chains the steps: file selection,
 * scan options, save file, scan, success. The save and success steps get options built here, and
 * the success button starts the dossier tools address under the base URL from MetaFileHelper.
 * StartConnection does nothing for this type.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net;
using System.Windows.Media.Imaging;
using SeltaRio.Controllers.Base;
using SeltaRio.Controllers.Windows.Collectors.Common;
using SeltaRio.Controllers.Windows.Collectors.Common.New;
using SeltaRio.Helper;
using SeltaRio.Models.Options;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Utility;
using SeltaRio.Utility.Attributes;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Controllers.Windows.Collectors.Dossier
{
    [AssetType(CollectionType.Dossier, CollectionCategory.File)]
    [ExcludeFromCodeCoverage]
    public class DossierController : AssetTypeBase
    {
        private FileSystemSelectController _fileSystemSelectController;
        private ScanOptionsController _scanOptions;
        private SaveFileController _saveFile;
        private ScanController _scanController;
        private SuccessController _successController;

        /// <summary>
        /// One store is handed to every step, so values written by one step can be read by later
        /// steps. For example, the scan step reads the file path and file name from it.
        /// </summary>
        private readonly StateManager _stateManager = new StateManager();

        public DossierController(CollectorProcessController controller)
            : base(controller)
        {
        }

        protected override void Construct()
        {
            // UploadOption starts as None, so the key holds a value before any step changes it.
            _stateManager.Add("UploadOption", CollectorRunOutputOptions.None);
        }

        public override CollectionType AssetType => CollectionType.Dossier;

        public override void StartConnection()
        {
        }

        protected override void InitializeStepControllers()
        {
            // The options are built first because SaveFileController and SuccessController take
            // them in their constructors.
            var saveOptions = GetSaveFileSetup();
            var successOptions = GetSuccessSetup();

            _fileSystemSelectController = new FileSystemSelectController(_stateManager);
            _scanOptions = new ScanOptionsController(_stateManager);
            _saveFile = new SaveFileController(_stateManager, saveOptions);
            _scanController = new ScanController(_stateManager);
            _successController = new SuccessController(_stateManager, successOptions);

            // Panels are added in the same order in which StepChainOfResponsibility links the
            // controllers.
            AddPanel(_fileSystemSelectController.Panel);
            AddPanel(_scanOptions.Panel);
            AddPanel(_saveFile.Panel);
            AddPanel(_scanController.Panel);
            AddPanel(_successController.Panel);
        }

        protected override void StepChainOfResponsibility()
        {
            _fileSystemSelectController.SetStepActive(false);
            // Each SetChainLinks call names the step that follows. The success controller gets no
            // link, so it ends the chain.
            _fileSystemSelectController.SetChainLinks(_scanOptions);
            _scanOptions.SetChainLinks(_saveFile);
            _saveFile.SetChainLinks(_scanController);
            _scanController.SetChainLinks(_successController);
        }

        private SaveFileOptions GetSaveFileSetup()
        {
            return new SaveFileOptions
            {
                Title = "Save your Dossier File",
                FileName = Dns.GetHostName() + "_" + DateTime.UtcNow.ToString("yyyy_MM_dd_HH_mm_ss") + ".dossier",
                NextButtonText = "Next",
                Icon = new BitmapImage(new Uri("pack://application:,,,/SeltaRio;component/Resources/InventoryIcon.png"))
            };
        }

        private SuccessOptions GetSuccessSetup()
        {
            var options = new SuccessOptions();

            options.Header = "Your filesystem scan is complete.";
            options.ParagraphOne = "Please select Upload Dossier File to upload your Dossier file and generate a report.";
            options.ExcelText = "Your dossier file is located here: ";
            options.ActionButton = new ButtonObject();
            options.ActionButton.Text = "Upload Dossier File";
            options.ActionButton.Name = "UploadDossierFile";

            // The URL is read once, when the options are built, and the lambda below captures this
            // value.
            var baseUrl = MetaFileHelper.GetUrl();

            options.ActionButton.SetCommand(x =>
            {
                // The command ignores its argument and starts a process with the tools address
                // built from the captured base URL.
                Process.Start($"{baseUrl}/tools/dossier");
            });

            return options;
        }
    }
}
