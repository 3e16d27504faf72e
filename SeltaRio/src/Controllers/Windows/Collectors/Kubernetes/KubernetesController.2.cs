/*
 * Drives the Kubernetes step flow on AssetTypeBase rather than BaseController and owns a private
 * StateManager, in which Construct records the collection type. InitializeStepControllers creates
 * the step controllers and registers their panels, and StepChainOfResponsibility links them, so it
 * relies on those controllers already existing. From upload options the flow branches either to
 * project name and then backup, or to save file. Both branches rejoin at config file selection,
 * which leads to scan and then to the complete page.
 */
using SeltaRio.Controllers.Base;
using SeltaRio.Controllers.Windows.Collectors.Common;
using SeltaRio.Models.Options;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Utility.Attributes;
using SeltaRio.Utility.Enums;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Windows.Collectors.Kubernetes
{
    [AssetType(CollectionType.Kubernetes, CollectionCategory.ServerAndCloud, AssetTypeDisplayMode.None, false, "")]
    [ExcludeFromCodeCoverage]
    public class KubernetesController : AssetTypeBase
    {
        public override CollectionType AssetType => CollectionType.Kubernetes;

        private UploadOptionsController _uploadOptionsController;
        private ProjectNameController _projectNameController;
        private SaveSiokitController _saveSiokitController;
        private SaveFileController _saveFile;
        private SaveSiokitController _backupController;
        private FileConfigSelectorController _fileConfigSelectorController;
        private ScanController _scanController;
        private KubernetesCompleteController _completeController;
        /// <summary>
        /// Created in the field initializer, so it exists before the base constructor runs and
        /// before Construct writes to it.
        /// </summary>
        private readonly StateManager _stateManager = new StateManager();

        public KubernetesController(CollectorProcessController controller) : base(controller)
        {

        }

        protected override void Construct()
        {
            // Only AssetTypeAttribute instances are requested, so the first one returned is the
            // asset type attribute.
            var customAttributes = this.GetType().GetCustomAttributes(typeof(AssetTypeAttribute), true);
            // Stores the attribute's AssetType, here CollectionType.Kubernetes, under the key
            // CollectionType for the steps that share this state manager.
            _stateManager.Add("CollectionType", ((AssetTypeAttribute)customAttributes[0]).AssetType);
        }
        /// <summary>
        /// StartConnection does nothing for this asset type.
        /// </summary>
        public override void StartConnection()
        {
        }

        protected override void StepChainOfResponsibility()
        {
            // SetStepActive(false) is called on the upload options step, the head of this chain,
            // before any links are set.
            _uploadOptionsController.SetStepActive(false);
            _uploadOptionsController.SetChainLinks(_projectNameController, _saveFile);
            // _backupController is a separate SaveSiokitController instance over the same state
            // manager, and it is the one placed after project name.
            _projectNameController.SetChainLinks(_backupController);
            _backupController.SetChainLinks(_fileConfigSelectorController);
            _saveFile.SetChainLinks(_fileConfigSelectorController);
            _fileConfigSelectorController.SetChainLinks(_scanController);
            _scanController.SetChainLinks(_completeController);
        }

        protected override void InitializeStepControllers()
        {
            _uploadOptionsController = new UploadOptionsController(_stateManager);
            _projectNameController = new ProjectNameController(_stateManager);
            _saveSiokitController = new SaveSiokitController(_stateManager);
            _backupController = new SaveSiokitController(_stateManager);
            _saveFile = new SaveFileController(_stateManager, GetSaveFileSetup());
            _fileConfigSelectorController = new FileConfigSelectorController(_stateManager);
            _scanController = new ScanController(_stateManager);
            _completeController = new KubernetesCompleteController(_stateManager);

            AddPanel(_uploadOptionsController.Panel);
            AddPanel(_projectNameController.Panel);
            AddPanel(_saveSiokitController.Panel);
            AddPanel(_saveFile.Panel);
            AddPanel(_fileConfigSelectorController.Panel);
            AddPanel(_scanController.Panel);
            AddPanel(_completeController.Panel);
            AddPanel(_backupController.Panel);
        }

        /// <summary>
        /// Builds the options for the save-file step: its Title and the FileName value xlsx.
        /// </summary>
        private SaveFileOptions GetSaveFileSetup()
        {
            return new SaveFileOptions()
            {
                Title = "Save your Excel File",
                FileName = "xlsx"
            };
        }

    }
}
