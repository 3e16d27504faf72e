/*
 * Base for an asset-type collection flow. The constructor runs a setup hook, enters a telemetry
 * context named after the asset type, then builds the step controllers and links them. SetSteps
 * records the two steps that lead into collection, and CollectionStarted chooses between them
 * using the output option. Other results go to AppRunner or are overridable no-ops.
 */
using SeltaRio.Controllers.Collectors;
using SeltaRio.Controls.Base;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Settings;
using GartaTro.Collector.Common.Interfaces;
using System.Collections.Generic;

namespace SeltaRio.Controllers.Base
{
    public abstract class AssetTypeBase : IAssetTypeController
    {
        public abstract CollectionType AssetType { get; }

        private LinkedListBaseController _createSiokit;
        private LinkedListBaseController _uploadNow;

        protected CollectorProcessController _controller;
        protected TargetManager _targetManager = TargetManager.Instance;

        public AssetTypeBase(CollectorProcessController controller)
        {
            _controller = controller;
            // Construct runs before AssetType is read and before the steps exist. It is a virtual
            // call from the base constructor, so derived constructors have not yet run.
            Construct();
            AppRunner.Telemetry.EnterContext(AssetType.ToString());
            InitializePages();
        }

        protected abstract void InitializeStepControllers();
        protected abstract void StepChainOfResponsibility();

        protected virtual void Construct()
        {
        }

        protected virtual void DoPanelAdditions()
        {
        }

        public abstract void StartConnection();
        public virtual void GoNext(bool RunNow)
        {

        }

        public virtual void SetSteps(LinkedListBaseController createSiokit, LinkedListBaseController uploadNow)
        {
            _createSiokit = createSiokit;
            _uploadNow = uploadNow;
        }

        public virtual void OnApplicationExit()
        {

        }

        public virtual void BeginCollection()
        {
            AppRunner.BeginCollection();
        }

        public virtual void CollectionStarted()
        {
            // Any output option other than CreatePackage counts as uploading now.
            GoToCollection(AppRunner.Settings.OutputOption != CollectorRunOutputOptions.CreatePackage);
        }

        public virtual void CollectionComplete(ProgressStatus status, string fileName = "")
        {
            AppRunner.CollectionDone(status, fileName);
        }

        public virtual void ExcelReportComplete(string fileName)
        {

        }

        public virtual void ExcelReportError(string error, bool fatal)
        {
            AppRunner.DisplayErrorMessage("Excel Generation Error", error);
        }

        #region Helper Functions

        protected void AddPanel(WizardPanelControl panel)
        {
            // A null panel or a missing grid makes this a no-op.
            if (panel == null ||
                _controller.BaseCollectorLayout.grdCollectorProcess == null) return;

            _controller.BaseCollectorLayout.grdCollectorProcess.Children.Add(panel);
        }

        protected void RemovePanel(WizardPanelControl panel)
        {
            if (panel == null ||
                _controller.BaseCollectorLayout.grdCollectorProcess == null) return;
            _controller.BaseCollectorLayout.grdCollectorProcess.Children.Remove(panel);
        }
        public void GoToCollection(bool uploadNow)
        {
            // WithPerformanceCollection is passed as GoSecondarySuccessor, so the chosen step's
            // secondary link is taken when performance collection is on.
            if (uploadNow)
                _uploadNow.GoNext(AppRunner.Settings.WithPerformanceCollection);
            else
                _createSiokit.GoNext(AppRunner.Settings.WithPerformanceCollection);
        }

        #endregion Helper Functions

        #region Wizard

        private void InitializePages()
        {
            // Steps must exist before StepChainOfResponsibility links them.
            InitializeStepControllers();
            StepChainOfResponsibility();
        }

        #endregion Wizard
    }
}
