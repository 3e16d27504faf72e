/*
 * Builds the upload tab as a three-step wizard inside the tab content's upload grid: select kit,
 * run progress, then success. It is not itself a control. It creates the step controllers, adds
 * their panels, publishes the progress and success controllers through shared settings, and chains
 * them with the selection step active.
 */
namespace SeltaRio.Controllers.Windows.MainMenu
{
using SeltaRio.Controllers.Base;
using SeltaRio.Controllers.Windows.Collectors;
using SeltaRio.Controls.Base;
using SeltaRio.Controls.Windows.MainMenu.Tabs;

    /// <summary>
    /// Upload Tab Controller
    /// </summary>
    public class UploadTabController
    {
        /// <summary>
        /// Owner whose panel holds the upload grid; its ReinitializeUploadTab removes exactly the
        /// three panels added here.
        /// </summary>
        private HeaderTabContentController _headerTabContentController;

        private UploadSelectSiokitController _uploadSelectSiokitController;
        private CollectorRunProgressController _collectorRunProgressController;
        private SuccessController _successController;

        public UploadTabController(HeaderTabContentController controller)
        {
            _headerTabContentController = controller;
            InitializeStepControllers();
            StepChainOfResponsibility();
        }

        /// <summary>
        /// Initializes all step controllers
        /// </summary>
        private void InitializeStepControllers()
        {
            _uploadSelectSiokitController = new UploadSelectSiokitController();
            // Panels are added in step order; a null panel or a missing grid is skipped.
            AddPanel(_uploadSelectSiokitController.Panel);


            _collectorRunProgressController = new CollectorRunProgressController();
            AddPanel(_collectorRunProgressController.Panel);

            _successController = new SuccessController();
            AddPanel(_successController.Panel);

            // Shared settings point at these controllers until
            // HeaderTabContentController.ReinitializeUploadTab clears and replaces them.
            AppRunner.Settings.CollectorRunProgressControllerUpload = _collectorRunProgressController;
            AppRunner.Settings.SuccessControllerUpload = _successController;
        }

        /// <summary>
        /// Assignes a panel to a control on the background grid
        /// </summary>
        /// <param name="panel">Panel</param>
        private void AddPanel(WizardPanelControl panel)
        {
            if (panel == null || _headerTabContentController.Panel.grdUploadIokitTab == null)
                return;

            _headerTabContentController.Panel.grdUploadIokitTab.Children.Add(panel);
        }

        /// <summary>
        /// Sets up chain of responsibility pattern between the step controllers
        /// </summary>
        private void StepChainOfResponsibility()
        {
            _uploadSelectSiokitController.SetChainLinks(_collectorRunProgressController);
            // Selection is the starting step; progress then links to success, which gets no link.
            _uploadSelectSiokitController.SetStepActive(true);

            _collectorRunProgressController.SetChainLinks(_successController);
        }
    }
}
