/*
 * Builds the Dossier file-system scan wizard, whose steps run in a fixed line from file system
 * selection through scan options, saving and scanning to a success page, all sharing one
 * StateManager. The scan step reads the DossierScanConfig and the chosen file path and name from
 * that state, then creates an asset adaptor and a manifest consumer. It gathers the scan and
 * commits it to the .dossier file, and records the file's location for the success page. While
 * scanning it can raise session logging to Verbose, and cleanup restores the previous level on
 * every outcome.
 */
using SeltaRio.Controllers.Base;
using SeltaRio.Controllers.Collectors;
using SeltaRio.Controllers.Windows.Collectors.Common;
using SeltaRio.Controllers.Windows.Collectors.Common.New;
using SeltaRio.Controls.Pages.Collectors.Dossier;
using SeltaRio.Models.Options;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Collectors.Dossier;
using SeltaRio.Utility;
using SeltaRio.Utility.Attributes;
using SeltaRio.Utility.Enums;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace SeltaRio.Controllers.Windows.Collectors.Dossier
{
    [AssetType(CollectionType.Dossier, CollectionCategory.File)]
    [ExcludeFromCodeCoverage]
    public class DossierController : AssetTypeBase
    {
        private readonly StateManager _stateManager = new StateManager();
        public DossierController(CollectorProcessController controller) : base(controller)
        { }

        protected override void Construct()
        {
            // Seeds "UploadOption" with None so that shared steps reading it find a value; this
            // chain has no upload step.
            _stateManager.Add("UploadOption", CollectorRunOutputOptions.None);
        }

        public override CollectionType AssetType => CollectionType.Dossier;

        /// <summary>
        /// The scan starts from its own scan step (through the collector session), so there is no
        /// native target to start here.
        /// </summary>
        public override void StartConnection()
        {
        }

        private FileSystemSelectController _fileSystemSelectController;
        private ScanOptionsController _scanOptions;
        private SaveFileController _saveFile;
        private ScanController _scanController;
        private Common.New.SuccessController _successController;

        protected override void InitializeStepControllers()
        {
            var saveOptions = GetSaveFileSetup();
            var successOptions = GetSuccessSetup();
            _fileSystemSelectController = new FileSystemSelectController(_stateManager);
            _scanOptions = new ScanOptionsController(_stateManager);
            _saveFile = new SaveFileController(_stateManager, saveOptions);
            _scanController = new ScanController(_stateManager);
            _successController = new Common.New.SuccessController(_stateManager,successOptions);

            AddPanel(_fileSystemSelectController.Panel);
            AddPanel(_scanOptions.Panel);
            AddPanel(_saveFile.Panel);
            AddPanel(_scanController.Panel);
            AddPanel(_successController.Panel);
        }

        /// <summary>
        /// Every step has exactly one successor, so the wizard never branches.
        /// </summary>
        protected override void StepChainOfResponsibility()
        {
            _fileSystemSelectController.SetStepActive(false);
            _fileSystemSelectController.SetChainLinks(_scanOptions);
            _scanOptions.SetChainLinks( _saveFile);
            _saveFile.SetChainLinks(_scanController);
            _scanController.SetChainLinks(_successController);
        }

        private SaveFileOptions GetSaveFileSetup()
        {
            // The proposed name is the machine's host name plus the current UTC time, in the
            // pattern host_yyyy_MM_dd_HH_mm_ss.dossier. Two runs on one machine get different
            // names unless they start within the same second.
            return new SaveFileOptions()
            {
                Title = "Save your Dossier File",
                FileName = $"{System.Net.Dns.GetHostName()}_{DateTime.UtcNow.ToString("yyyy_MM_dd_HH_mm_ss")}.dossier",
                NextButtonText = "Next",
                Icon = new BitmapImage(new Uri("pack://application:,,,/SeltaRio;component/Resources/InventoryIcon.png")),
            };
        }

        private SuccessOptions GetSuccessSetup()
        {
            var option = new SuccessOptions();
            option.Header = "Your filesystem scan is complete.";
            option.ParagraphOne = "Please select Upload Dossier File to upload your Dossier file and generate a report.";
            option.ExcelText = "Your dossier file is located here: ";
            option.ActionButton = new Utility.CustomObjects.ButtonObject();
            option.ActionButton.Text = "Upload Dossier File";
            option.ActionButton.Name = "UploadDossierFile";

            // The base URL is read once, when the options are built. The button's command opens
            // that URL plus "/tools/dossier" through Process.Start, which on .NET Framework hands
            // it to the shell.
            var baseUrl = Helper.MetaFileHelper.GetUrl();

            option.ActionButton.SetCommand(x => System.Diagnostics.Process.Start(baseUrl + "/tools/dossier"), null);

            return option;
        }
    }

    [ExcludeFromCodeCoverage]
    public class FileSystemSelectController : LinkedListBaseController<_FileSystemSelect, FileSystemSelectService>
    {
        public FileSystemSelectController(IStateManager stateManager) : base(new _FileSystemSelect())
        {
            _service = new FileSystemSelectService(this, stateManager);
            var model = _service.GetViewModel();
            _panel.DataContext = model;
            // The import paragraph is added with its links rendered.
            _panel.ImportTextParagraph.AddTextWithLinks(model.ImportFromFileParagraph);
        }
    }

    [ExcludeFromCodeCoverage]
    public class ScanController : LinkedListBaseController<_ScanControl, ScanService>
    {
        private readonly IStateManager _stateManager;
        public ScanController(IStateManager stateManager) : base(new _ScanControl())
        {
            _stateManager = stateManager;
            _service = new ScanService(this);
            var model = _service.GetViewModel();
            _panel.DataContext = model;
        }

        private System.Timers.Timer _pathUpdateTimer;
        /// <summary>
        /// This is async void and runs when the scan step is shown. The cancellation token is reset
        /// first so that a cancel from an earlier run cannot stop this one. The step reads
        /// "DossierScanConfig", "FilePath", "FileName" and "DossierVerbosity", which earlier steps
        /// must have stored.
        /// </summary>
        protected override async void OnActive()
        {
            _service.ResetCancellationToken();

            //Get the config
            var config = _stateManager.Get<GartaTro.AssetType.Dossier.Config.DossierConfig>("DossierScanConfig");

            //2. Assign the Dossier action and do whatever UI updating that needs to be done.
            config.OnPathsUpdate = performUpdate =>
            {
              _service.PathCallBack2(performUpdate);
             };

            var saveConfig = new GartaTro.Consumer.SaveToDossier.Config.SaveToDossierConfig();
            var filePath = _stateManager.Get<string>("FilePath");
            var fileName = _stateManager.Get<string>("FileName");
            // The output file is the folder joined with the name: for example, "C:\Scans" with
            // "a.dossier" gives "C:\Scans\a.dossier". It is stored under the ExcelPath success key
            // so the success page can show where the file is.
            saveConfig.Path = System.IO.Path.Combine(filePath, fileName);
            _stateManager.Add(Services.Windows.Collectors.State.SuccessKeyHelper.GetKeyString(Services.Windows.Collectors.State.SuccessKey.ExcelPath), saveConfig.Path);

            GartaTro.Collector.Common.Interfaces.LogLevel savedLogLevel;
            // When verbose logging is requested, the session's current minimum level is saved
            // under "SavedLogLevel" and replaced with Verbose; ScanCleanup puts it back.
            if (_stateManager.Get<bool>("DossierVerbosity"))
            {
                savedLogLevel = ((GartaTro.Collector.Next.Interfaces.ICollectorSessionInformation)AppRunner.CollectorSession).Log.MinLogLevel;
                ((GartaTro.Collector.Next.Interfaces.ICollectorSessionInformation)AppRunner.CollectorSession).Log.MinLogLevel = GartaTro.Collector.Common.Interfaces.LogLevel.Verbose;
                _stateManager.Add("SavedLogLevel", savedLogLevel);
            }
            
            Progress<GartaTro.Collector.Common.Interfaces.IProgressDetails> onProgress = new Progress<GartaTro.Collector.Common.Interfaces.IProgressDetails>();
            // Progress reports reach this handler, which does nothing with them.
            onProgress.ProgressChanged += (s, e) =>
            {
                return;
            };

            //Run it so we can get the manifest consumer chain.
            var stepProgressHandler = new GartaTro.Collector.Common.Progress.StepProgressHandler(onProgress, 3, AppRunner.Trace);             
            // The outer progress is split into three steps: initializing the gather, initializing
            // the writer and the gather itself. Both factory calls are awaited until the
            // adaptor and consumer exist, and they use the same cancellation token as the gather;
            // ProceedToGather handles their failures as it does the gather's.
            await ProceedToGather(async () =>
            {
                var assetAdaptor = await AppRunner.CollectorSession.MakeAssetConnectionAsync(config, stepProgressHandler.NextStepProgress("Initializing Gather..."), _service.CancellationToken.Token);
                var consumer = await AppRunner.CollectorSession.MakeManifestConsumerAsync(saveConfig, stepProgressHandler.NextStepProgress("Initializing Writer..."), _service.CancellationToken.Token);

                // The consumer is kept under "Consumer" so other code sharing the state can reach it.
                _stateManager.Add("Consumer", consumer);
                // The service receives the plain path strings taken from the config's Paths.
                _service.SetPaths(config.Paths.Select(p => p.Path).ToList());

                await RunGather(assetAdaptor, consumer, stepProgressHandler.NextStepProgress("Begin Gather..."));
            });
            stepProgressHandler.Complete();
        }

        /// <summary>
        /// Every outcome runs ScanCleanup before navigating. Cancellation returns to the first step
        /// without a message. Any other exception shows an error with a help button and then
        /// returns to the first step. Success advances through the service.
        /// </summary>
        private async Task ProceedToGather(Func<Task> scan)
        {
            try
            {
                //Run The Gather and Consume Work
                await scan();
            }
            catch (OperationCanceledException)
            {
                ScanCleanup();
                GoInitialStep();
                return;
            }
            catch (Exception ex)
            {
                ScanCleanup();
                SeltaRio.Utility.Handler.MessageModalHandler.ShowError(new Models.MessageDisplaySettings.Settings.ErrorDisplaySettings("Dossier Scan Error", ex) { ShowHelpButton = true });
                GoInitialStep();
                return;
            }
            ScanCleanup();
            _service.GoNext();
        }

        private async Task RunGather(GartaTro.Collector.Next.Interfaces.IAssetAdaptor adaptor, GartaTro.Collector.Next.Interfaces.IManifestConsumer consumer, System.IProgress<GartaTro.Collector.Common.Interfaces.IProgressDetails> progress)
        {
            // The gather feeds its results into the consumer, and only then does CommitAsync write
            // them, each as one of two progress sub-steps. ConfigureAwait(false) lets these
            // continuations run off the UI thread, while ProceedToGather's own await still resumes
            // on its captured context for cleanup and navigation.
            var stepProgressHandler = new GartaTro.Collector.Common.Progress.StepProgressHandler(progress, 2, AppRunner.Trace);

            await adaptor.GatherAsync(consumer, stepProgressHandler.NextStepProgress("Gathering..."), _service.CancellationToken.Token).ConfigureAwait(continueOnCapturedContext: false);
            await consumer.CommitAsync(stepProgressHandler.NextStepProgress("Writing..."), _service.CancellationToken.Token).ConfigureAwait(continueOnCapturedContext: false);
            
            stepProgressHandler.Complete();
        }
        /// <summary>
        /// Restores the default cursor. It puts back the saved log level only when
        /// "DossierVerbosity" is present and true, the same condition under which the level was
        /// saved. It also closes any open cancel-confirmation dialog.
        /// </summary>
        private void ScanCleanup()
        {
            Utility.WaitCursor.DisplayDefaultCursor();

            if (_stateManager.Contains<bool>("DossierVerbosity") && _stateManager.Get<bool>("DossierVerbosity"))
            {
                ((GartaTro.Collector.Next.Interfaces.ICollectorSessionInformation)AppRunner.CollectorSession).Log.MinLogLevel = _stateManager.Get<GartaTro.Collector.Common.Interfaces.LogLevel>("SavedLogLevel");
            }

            if (_service.CancelConfirmationController != null)
            {
                _service.CancelConfirmationController.CloseModal();
            }

        }
    }

    [ExcludeFromCodeCoverage]
    public class ScanOptionsController : LinkedListBaseController<_ScanOptions, ScanOptionsService>
    {
        public ScanOptionsController(IStateManager stateManager) : base(new _ScanOptions())
        {
            // The scan options view model is built from the shared state.
            _service = new ScanOptionsService(this, stateManager);
            var model = _service.GetViewModel();
            _panel.DataContext = model;
        }
    }
}
