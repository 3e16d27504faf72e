/*
 * Builds the Kubernetes collection wizard around one StateManager that every step controller
 * shares, so choices made on one page (upload option, file path and name, backup flag, uploaded
 * manifest) are read by later pages. InitializeStepControllers creates the steps and registers
 * their panels, and StepChainOfResponsibility then links them. Upload options leads either to
 * project name and backup or to local save. Both paths join at the file config selector, then run
 * the SSL scan, the cluster scan and the completion page. The scan step runs collection off the UI
 * thread, can write a .siokit backup of the uploaded manifest, and restarts the wizard on
 * cancellation or error.
 */
using SeltaRio.Controllers.Base;
using SeltaRio.Controllers.Collectors;
using SeltaRio.Controllers.Windows.Collectors.Common;
using SeltaRio.Controls.Pages.Collectors.Kubernetes;
using SeltaRio.Models.Options;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Collectors.Kubernetes;
using SeltaRio.Utility.Attributes;
using SeltaRio.Utility.Enums;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace SeltaRio.Controllers.Windows.Collectors.Kubernetes
{
    [AssetType(CollectionType.Kubernetes, CollectionCategory.ServerAndCloud)]
    [ExcludeFromCodeCoverage]
    public class KubernetesController : AssetTypeBase
    {
        private UploadOptionsController _uploadOptionsController;
        private ProjectNameController _projectNameController;
        private SaveSiokitController _saveSiokitController;
        private SaveFileController _saveFile;
        private SaveSiokitController _backupController;
        private FileConfigSelectorController _fileConfigSelectorController;
        /// <summary>
        /// One state store shared by every step controller built in InitializeStepControllers; keys
        /// written on early pages, such as "UploadOption", stay readable until
        /// ScanController.ResetCollector clears it.
        /// </summary>
        private readonly StateManager _stateManager = new StateManager();
        /// <summary>
        /// Passed only to the SSL scan step, which builds its SslScanService around it.
        /// </summary>
        private readonly ISslVerificationService _sslVerificationService = new GartaTro.Collector.Common.Http.SslVerificationService(false);
        private readonly ITrace _logger = new ContextLogger(AppRunner.Trace, "KubernetesController");
        private SslScanController _sslScanController;
        private ScanController _scanController;
        private KubernetesCompleteController _completeController;

        public KubernetesController(CollectorProcessController controller) : base(controller)
        { }
        public override CollectionType AssetType => CollectionType.Kubernetes;

        /// <summary>
        /// The flow connects from its kubeconfig step (through the collector session), so there is
        /// no native target to start here.
        /// </summary>
        public override void StartConnection()
        {
        }


        protected override void Construct()
        {
            // The asset type declared in this class's AssetType attribute is stored under
            // "CollectionType" for the steps sharing the state; only AssetType attributes are
            // requested, so the first one returned is it.
            var customAttributes = GetType().GetCustomAttributes(typeof(AssetTypeAttribute), true);
            _stateManager.Add("CollectionType", ((AssetTypeAttribute)customAttributes[0]).AssetType);
        }


        /// <summary>
        /// Dereferences the fields created in InitializeStepControllers, so that method must have
        /// run first or a NullReferenceException follows. Upload options gets two links, project
        /// name and local save; both the backup step and the save-file step continue to the file
        /// config selector. The SSL scan links to the cluster scan and also directly to the
        /// completion page.
        /// </summary>
        protected override void StepChainOfResponsibility()
        {
            _uploadOptionsController.SetStepActive(false);
            _uploadOptionsController.SetChainLinks(_projectNameController, _saveFile);
            _projectNameController.SetChainLinks(_backupController, null);
            _backupController.SetChainLinks(_fileConfigSelectorController, null);
            _saveFile.SetChainLinks(_fileConfigSelectorController, null);
            _fileConfigSelectorController.SetChainLinks(_sslScanController, null);
            _sslScanController.SetChainLinks(_scanController, _completeController);
            _scanController.SetChainLinks(_completeController, null);
        }

        protected override void InitializeStepControllers()
        {
            // Every controller receives the same _stateManager. _saveSiokitController and
            // _backupController are separate SaveSiokitController instances, each with its own
            // panel.
            _uploadOptionsController = new UploadOptionsController(_stateManager);
            _projectNameController = new ProjectNameController(_stateManager);
            _saveSiokitController = new SaveSiokitController(_stateManager);
            _backupController = new SaveSiokitController(_stateManager);

            _saveFile = new SaveFileController(_stateManager, GetSaveFileSetup());
            _fileConfigSelectorController = new FileConfigSelectorController(_stateManager);
            _sslScanController = new SslScanController(_stateManager, _sslVerificationService, _logger);
            _scanController = new ScanController(_stateManager);
            _completeController = new KubernetesCompleteController(_stateManager);

            AddPanel(_uploadOptionsController.Panel);
            AddPanel(_projectNameController.Panel);
            AddPanel(_saveSiokitController.Panel);
            AddPanel(_saveFile.Panel);
            AddPanel(_fileConfigSelectorController.Panel);
            AddPanel(_sslScanController.Panel);
            AddPanel(_scanController.Panel);
            AddPanel(_completeController.Panel);
            AddPanel(_backupController.Panel);
        }

        /// <summary>
        /// Options for the local-save step: the dialog title and the FileName value "xlsx", both
        /// passed to SaveFileService.
        /// </summary>
        private SaveFileOptions GetSaveFileSetup()
        {
            return new SaveFileOptions()
            {
                Title = "Save your Excel File",
                FileName = "xlsx",
            };
        }
    }

    public class ProjectNameController : LinkedListBaseController<ProjectNameView, Services.Windows.Collectors.Kubernetes.ProjectNameService>
    {
        IStateManager _stateManager;
        public ProjectNameController(IStateManager stateManager) : base(new ProjectNameView())
        {
            _stateManager = stateManager;
            _service = new Services.Windows.Collectors.Kubernetes.ProjectNameService(this, stateManager);
            _panel.DataContext = _service.GetViewModel();
        }

        public override bool CanBeActive()
        {
            // Returns false only when an "UploadOption" is stored and has any value other than
            // UploadNow. With no option stored yet, or with UploadNow chosen, the page reports
            // itself active.
            if (_stateManager.Contains<CollectorRunOutputOptions>("UploadOption") && _stateManager.Get<CollectorRunOutputOptions>("UploadOption") != CollectorRunOutputOptions.UploadNow)
                return false;
            return true;    
        }
    }

    public class SaveSiokitController : LinkedListBaseController<SaveSiokitView, Services.Windows.Collectors.Kubernetes.SaveSiokitService>
    {
        private readonly IStateManager _stateManager;
        public SaveSiokitController(IStateManager stateManager) : base(new SaveSiokitView())
        {
            _service = new Services.Windows.Collectors.Kubernetes.SaveSiokitService(this, stateManager);
            _panel.DataContext = _service.GetViewModel();
            _stateManager = stateManager;
        }

        protected override void OnActive()
        {
            // Asks the service for a file name every time the step becomes active, not just once
            // at construction.
            _service.SetFileName();
        }
    }

    public class SslScanController : LinkedListBaseController<SslScanView, SslScanService>
    {
        public SslScanController(IStateManager stateManager, ISslVerificationService sslVerificationService, ITrace logger) : base(new SslScanView())
        {
            // The null checks run before the service is built, so a missing dependency fails in
            // the constructor rather than when scanning starts.
            Enforce.NotNull(stateManager, nameof(stateManager));
            Enforce.NotNull(sslVerificationService, nameof(sslVerificationService));
            Enforce.NotNull(logger, nameof(logger));
            _service = new SslScanService(this, stateManager, sslVerificationService, logger);
            var viewModel = _service.GetViewModel();
            _panel.DataContext = viewModel;
        }

        protected override void OnActive()
        {
            // Starts the certificate scan before the base activation logic runs.
            _service.StartScanning();
            base.OnActive();
        }

    }

    [ExcludeFromCodeCoverage]
    public class ScanController : LinkedListBaseController<ScanView, ScanService>
    {
        private IStateManager _stateManager;
        private readonly ITrace _tracer = new ContextLogger(AppRunner.Trace, "ScanService");

        public ScanController(IStateManager stateManager) : base(new ScanView())
        {
            _stateManager = stateManager;
            _service = new ScanService(this, stateManager);
            _panel.DataContext = _service.GetViewModel();
        }

        /// <summary>
        /// This is async void and runs when the step is shown. The cluster list is set first, then
        /// StartCollecting runs inside Task.Run on a thread pool thread; the await resumes on the
        /// caller's context. Only a true result navigates, passing the negation of ShouldBeUploaded
        /// to GoNext, while false leaves the page where it is.
        /// </summary>
        protected async override void OnActive()
        {
            _service.SetClusterList();
            try
            {
                if (
                    await Task.Run(async delegate
                    {
                        return await _service.StartCollecting();
                    })
                )
                    GoNext(!_service.ShouldBeUploaded());
            }
            catch (OperationCanceledException)
            {
                // A cancelled collection discards state and restarts the wizard, keeping the
                // chosen upload option.
                ResetCollector();
            }
            catch (Exception ex)
            {
                // Any other failure is shown to the user and logged before the same reset.
                Utility.Handler.MessageModalHandler.ShowError(new Models.MessageDisplaySettings.Settings.ErrorDisplaySettings("Kubernetes Collection", ex));
                _tracer.Error("Exception while Collecting Kubernetes information", ex);
                ResetCollector();
            }

            // Runs after every outcome, including a reset. Once ResetCollector has cleared the
            // state, "FilePath" is no longer there and GenerateSiokit writes nothing.
            try
            {
                await GenerateSiokit();
            }
            catch (Exception ex)
            {
                Utility.Handler.MessageModalHandler.ShowError(new Models.MessageDisplaySettings.Settings.ErrorDisplaySettings("Kubernetes Collection", ex));
                _tracer.Error("Exception while writing Kubernetes backup file", ex);
            }
            finally
            {
                // Restores the cursor and closes any open cancel-confirmation dialog, however the scan
                // ended.
                ScanCleanup();
            }
        }

        private void ScanCleanup()
        {
            Utility.WaitCursor.DisplayDefaultCursor();
            
            if (_service.CancelConfirmationController != null)
            {
                _service.CancelConfirmationController.CloseModal();
            }

        }

        /// <summary>
        /// Writes a copy of the uploaded manifest to a local file only when all of these hold:
        /// "FilePath" is stored, UploadOption is UploadNow, "IsBeingBackedUp" is true and a
        /// "ManifestUploaded" manifest exists. If any one is missing, it returns without writing.
        /// </summary>
        public async Task GenerateSiokit()
        {
            var filePath = "";
            if (_stateManager.Contains<string>("FilePath"))
            {
                filePath = _stateManager.Get<string>("FilePath");
                var fileName = _stateManager.Get<string>("FileName");
                var backup = _stateManager.Get<bool>("IsBeingBackedUp");

                if (_stateManager.Get<CollectorRunOutputOptions>("UploadOption") == CollectorRunOutputOptions.UploadNow && backup)
                {
                    var siokitExtension = ".siokit";
                    var config = new GartaTro.Consumer.SaveToSIOKIT.SaveToSIOKITConfig();
                    // The stored file name goes through GuaranteeExtension with ".siokit" and is
                    // written into the stored folder.
                    var commitOptions = new GartaTro.Consumer.SaveToSIOKIT.SaveToSIOKITCommitOptions()
                    {
                        Path = filePath,
                        FileName = Utility.Helper.SiokitHelper.GuaranteeExtension(fileName, siokitExtension)
                    };


                    // The consumer is created before the manifest check. Add must come before
                    // CommitAsync so the manifest is part of what gets committed.
                    var consumer = await AppRunner.CollectorSession.MakeManifestConsumerAsync(config);
                    if (_stateManager.Contains<GartaTro.Collector.Next.Interfaces.IManifest>("ManifestUploaded"))
                    {
                        var manifestUploaded = _stateManager.Get<GartaTro.Collector.Next.Interfaces.IManifest>("ManifestUploaded");
                        await consumer.Add(manifestUploaded, System.Threading.CancellationToken.None);
                        await consumer.CommitAsync(commitOptions);
                    }
                }
            }
        }

        private void ResetCollector()
        {
            // The upload option is read before Clear wipes it, defaulting to None when none was
            // chosen, so the restarted process receives it.
            var uploadOption = CollectorRunOutputOptions.None;
            if (_stateManager.Contains<CollectorRunOutputOptions>("UploadOption"))
                uploadOption = _stateManager.Get<CollectorRunOutputOptions>("UploadOption");

            _stateManager.Clear();

            //Clear old state, reset to initial step
            AppRunner.ResetCollectorProcess(uploadOption, true, true);
        }
    }

    public class UploadOptionsController : LinkedListBaseController<UploadOptionsView, Services.Windows.Collectors.Kubernetes.UploadOptionsService>
    {
        public UploadOptionsController(IStateManager stateManager) : base(new UploadOptionsView())
        {
            // Rejects a null state manager before the service is created.
            Enforce.NotNull(stateManager, nameof(stateManager));
            _service = new Services.Windows.Collectors.Kubernetes.UploadOptionsService(this, stateManager);
            _panel.DataContext = _service.GetViewModel();
        }
    }
}
