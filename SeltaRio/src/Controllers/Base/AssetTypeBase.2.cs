/*
 * Abstract base for the controller of one asset type, which owns two wizard step chains and picks
 * one of them to run a collection. The constructor stores the process controller, calls the
 * Construct hook, enters a telemetry context named after AssetType, and then builds the steps with
 * InitializeStepControllers followed by StepChainOfResponsibility. Those overrides run from the
 * base constructor, so they see subclass field initializers but nothing set in a subclass
 * constructor body. SetSteps must supply both chain heads before CollectionStarted or
 * GoToCollection route to one of them.
 */
using SeltaRio.Controllers.Collectors;
using SeltaRio.Controls.Base;
using SeltaRio.Utility;
using SeltaRio.Utility.Enums;
using System.Windows;

namespace SeltaRio.Controllers.Base
{
    // Asset type base - to be implemented from each type of asset.
    public abstract class AssetTypeBase : IAssetTypeController
    {       
        /// <summary>
        /// Read from TargetManager.Instance during field initialization, before the constructor
        /// body runs.
        /// </summary>
        protected TargetManager _targetManager = TargetManager.Instance;
        protected CollectorProcessController _controller;
        /// <summary>
        /// Chain heads for the CreatePackage output and for every other output; both stay null
        /// until SetSteps, and GoToCollection dereferences whichever one it picks.
        /// </summary>
        private LinkedListBaseController _createSiokit;
        private LinkedListBaseController _uploadNow;

        public abstract CollectionType AssetType { get; }

        // Initialize Controllers to Control Steps.
        protected abstract void InitializeStepControllers();
        // Chain of Responsibility
        protected abstract void StepChainOfResponsibility();

        // Process Start
        public abstract void StartConnection();
        
        public AssetTypeBase(CollectorProcessController controller)
        {
            _controller = controller;
            Construct();
            // AssetType is abstract, so the subclass override is read here before the subclass
            // constructor body has run.
            AppRunner.Telemetry.EnterContext(AssetType.ToString());
            InitializePages();
        }

        protected virtual void Construct()
        {

        }

        protected virtual void DoPanelAdditions()
        {

        }

        public virtual void GoNext(bool RunNow)
        {
            
        }

        public virtual void SetSteps(LinkedListBaseController createSiokit, LinkedListBaseController uploadNow)
        {
            _createSiokit = createSiokit;
            _uploadNow = uploadNow;
        }

        public virtual void OnApplicationExit()
        { }

        public virtual void BeginCollection()
        {
            AppRunner.BeginCollection();
        }

        public virtual void CollectionStarted()
        {
            // uploadNow is false only when the output option equals CreatePackage, which sends
            // control to _createSiokit; any other option starts _uploadNow.
            GoToCollection(!AppRunner.Settings.OutputOption.Equals(CollectorRunOutputOptions.CreatePackage));
        }

        public virtual void CollectionComplete(ProgressStatus status, string fileName = "")
        {
            AppRunner.CollectionDone(status, fileName);
        }

        public virtual void ExcelReportComplete(string fileName) { }

        public virtual void ExcelReportError(string error, bool fatal)
        {
            AppRunner.DisplayErrorMessage("Excel Generation Error", error);
        }

        protected void AddPanel(WizardPanelControl panel)
        {
            // A null panel or a missing collector grid turns the add into a silent no-op;
            // RemovePanel below follows the same rule.
            if(panel != null && _controller.BaseCollectorLayout.grdCollectorProcess != null)
            {
                _controller.BaseCollectorLayout.grdCollectorProcess.Children.Add(panel);
            }
        }

        protected void RemovePanel(WizardPanelControl panel)
        {
            if (panel != null && _controller.BaseCollectorLayout.grdCollectorProcess != null)
            {
                _controller.BaseCollectorLayout.grdCollectorProcess.Children.Remove(panel);
            }
        }

        public void GoToCollection(bool uploadNow)
        {
            // WithPerformanceCollection is passed as GoSecondarySuccessor, so when it is true and
            // the head step has a secondary successor, that branch is taken instead of the primary
            // one; the head step is deactivated either way.
            if (uploadNow)
            {
                this._uploadNow.GoNext(AppRunner.Settings.WithPerformanceCollection);
            }
            else
            {
                this._createSiokit.GoNext(AppRunner.Settings.WithPerformanceCollection);
            }
        }

        private void InitializePages()
        {
            // Order matters: the step controllers must exist before StepChainOfResponsibility
            // links them together.
            InitializeStepControllers();
            StepChainOfResponsibility();
        }

    }
}
