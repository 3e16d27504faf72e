/*
 * Sets up the collector-process screen for the current collection type. The constructor gets a
 * view model from CollectorProcessService, binds it to a new BaseCollectorLayout, and then creates
 * that type's asset-type controller by reflection, passing itself in as the ICollectorLayout. The
 * asset type can then place and remove its own panels in grdCollectorProcess through AddChild and
 * RemoveChild. InitializeEndingPhase later adds the closing steps to the same grid and links them
 * into a chain. Progress state is shared through AppRunner.Settings.
 */
using System;
using System.Linq;
using System.Windows;
using SeltaRio.Controllers.Windows.Collectors;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Collectors;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Controllers.Collectors
{
    public class CollectorProcessController : ICollectorLayout
    {
        /// <summary>
        /// Created with this controller as its argument, so the service can call back into it.
        /// </summary>
        private readonly CollectorProcessService _collectorProcessService;
        private BaseCollectorLayout _baseCollectorLayout;

        /// <summary>
        /// Constructor
        /// </summary>
        public CollectorProcessController()
        {
            _collectorProcessService = new CollectorProcessService(this);
            _baseCollectorLayout = new BaseCollectorLayout();

            // CurrentCollectionType must already be set; the same value picks the asset type in
            // InitializeCollector.
            CollectorProcessViewModel viewModel = _collectorProcessService.GetViewModel(AppRunner.Settings.CurrentCollectionType);

            _baseCollectorLayout.DataContext = viewModel;

            if (!string.IsNullOrEmpty(viewModel.SupportText))
            {
                // Passed by ref, so the call may replace the layout's supportText field itself.
                _baseCollectorLayout.AddHyperlinkText(ref _baseCollectorLayout.supportText, viewModel.SupportText);
            }

            // Runs last because the asset-type constructor receives this controller and may call
            // AddChild, which needs _baseCollectorLayout set.
            InitializeCollector();
        }

        /// <summary>
        /// Base collector layout
        /// </summary>
        public BaseCollectorLayout BaseCollectorLayout => _baseCollectorLayout ?? (_baseCollectorLayout = new BaseCollectorLayout());

        public void InitializeEndingPhase(ProgressStatus status, CollectorRunOutputOptions output)
        {
            // For CreatePackage, only a success panel is added, linked as the next step of the
            // current progress controller, and reached straight away by GoNext.
            if (output == CollectorRunOutputOptions.CreatePackage)
            {
                var createPackageSuccessControl = new SuccessController();
                createPackageSuccessControl.LoadViewModel(output);

                _baseCollectorLayout.grdCollectorProcess.Children.Add(createPackageSuccessControl.Panel);

                AppRunner.ShowNonSelectedTabs();
                AppRunner.Settings.CollectorRunProgressController.SetChainLinks(createPackageSuccessControl, null);
                AppRunner.Settings.CollectorRunProgressController.GoNext();
                return;
            }

            // Kept before the global is replaced so the old step can still be made inactive at the
            // end.
            var oldCollectorRunController = AppRunner.Settings.CollectorRunProgressController;

            var backupCollectionControl = new BackupCollectionController();
            backupCollectionControl.LoadViewModel(status);

            var collectorRunProgressController = new CollectorRunProgressController();
            collectorRunProgressController.LoadViewModel(CollectorRunOutputOptions.CreatePackage);

            AppRunner.Settings.CollectorRunProgressController = collectorRunProgressController;

            var successController = new SuccessController();
            successController.LoadViewModel(CollectorRunOutputOptions.UploadNow);

            var backupSuccessControl = new SuccessController();
            backupSuccessControl.LoadViewModel(CollectorRunOutputOptions.Backup);

            // Backup leads on to the new progress step; the success panel is its second link.
            backupCollectionControl.SetChainLinks(collectorRunProgressController, successController);
            collectorRunProgressController.SetChainLinks(backupSuccessControl, null);

            _baseCollectorLayout.grdCollectorProcess.Children.Add(backupCollectionControl.Panel);
            _baseCollectorLayout.grdCollectorProcess.Children.Add(collectorRunProgressController.Panel);
            _baseCollectorLayout.grdCollectorProcess.Children.Add(successController.Panel);
            _baseCollectorLayout.grdCollectorProcess.Children.Add(backupSuccessControl.Panel);

            // The old step is deactivated before the backup step is shown, and the backup step
            // shows no prompt.
            oldCollectorRunController.SetStepInactive();
            backupCollectionControl.SetStepActive(toShowPrompt: false);
        }

        public void HideCollectorProcessHeader()
        {
            _collectorProcessService.HideCollectorProcessHeader();
        }

        /// <summary>
        /// Initializes the selected collector
        /// </summary>
        private void InitializeCollector()
        {
            var assetTypeEntry = CollectionTypeHelper.AssetTypeControllers.Value.FirstOrDefault(w => w.Key == AppRunner.Settings.CurrentCollectionType);

            // An entry with a null Value leaves CurrentAssetType as it was.
            if (assetTypeEntry.Value != null)
            {
                // The sole constructor argument is this controller, so the type needs a matching
                // constructor. A type that does not implement IAssetTypeController throws on the
                // cast.
                AppRunner.Settings.CurrentAssetType = (IAssetTypeController)Activator.CreateInstance(assetTypeEntry.Value.AssetTypeType, this);
            }
        }

        public int AddChild(UIElement element)
        {
            // Returns the index that the grid's child collection assigns to the element.
            return _baseCollectorLayout.grdCollectorProcess.Children.Add(element);
        }

        public void RemoveChild(UIElement element)
        {
            _baseCollectorLayout.grdCollectorProcess.Children.Remove(element);
        }
    }
}
