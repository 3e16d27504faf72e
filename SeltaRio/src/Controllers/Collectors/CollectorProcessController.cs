/*
 * Builds the collector-process layout for the current collection type. It then replaces the shared
 * asset-type controller with the one registered for that type, and later adds the pages that end
 * the run. The constructor creates a CollectorProcessService bound to this controller and binds
 * its view model to the layout. It then disposes the previous AppRunner.Settings.CurrentAssetType,
 * when that is IDisposable, and creates the new one with this instance as its argument. Other code
 * places pages in the layout's grdCollectorProcess grid through AddChild and RemoveChild, and
 * InitializeEndingPhase appends the final pages to the same grid.
 */
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Controllers.Base;
using SeltaRio.Controllers.Windows.Collectors;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Collectors;
using SeltaRio.Utility.Enums;
using System;
using System.Linq;
using System.Windows;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next;
using SeltaRio.Utility.Attributes;

namespace SeltaRio.Controllers.Collectors
{
    public class CollectorProcessController : ICollectorLayout
    {
        private readonly CollectorProcessService _collectorProcessService;

        private BaseCollectorLayout _baseCollectorLayout;

        public CollectorProcessController()
        {
            // The service is given this controller, and HideCollectorProcessHeader delegates to
            // it.
            _collectorProcessService = new CollectorProcessService(this);
            _baseCollectorLayout = new BaseCollectorLayout();

            // The view model is chosen from AppRunner.Settings.CurrentCollectionType, so that
            // setting must already hold the wanted type when the controller is constructed.
            var viewModel = _collectorProcessService.GetViewModel(AppRunner.Settings.CurrentCollectionType);
            _baseCollectorLayout.DataContext = viewModel;

            // The support hyperlink is added only when the view model has support text; the field
            // is passed by ref, so AddHyperlinkText can assign a new element to it.
            if (!string.IsNullOrEmpty(viewModel.SupportText))
            {
                _baseCollectorLayout.AddHyperlinkText(ref _baseCollectorLayout.supportText, viewModel.SupportText);
            }

            // Runs last so the layout and its DataContext exist before the asset-type controller
            // receives this instance.
            InitializeCollector();
        }

        public BaseCollectorLayout BaseCollectorLayout
        {
            get
            {
                if (_baseCollectorLayout == null)
                {
                    _baseCollectorLayout = new BaseCollectorLayout();
                }

                return _baseCollectorLayout;
            }
        }

        public void InitializeEndingPhase(ProgressStatus status, CollectorRunOutputOptions output)
        {
            // CreatePackage adds one success page, links it after the current progress controller
            // and advances at once. Every other output builds a summary, progress and success
            // chain instead.
            if (output == CollectorRunOutputOptions.CreatePackage)
            {
                var successController = new SuccessController();
                successController.LoadViewModel(output);
                _baseCollectorLayout.grdCollectorProcess.Children.Add(successController.Panel);
                AppRunner.ShowNonSelectedTabs();
                AppRunner.Settings.CollectorRunProgressController.SetChainLinks(successController);
                AppRunner.Settings.CollectorRunProgressController.GoNext();
                return;
            }

            // The old progress page is kept here because the setting is replaced below, and it
            // must still be made inactive at the end.
            var prevProgressPage = AppRunner.Settings.CollectorRunProgressController;

            var uploadBackupSummaryController = new BackupCollectionController();
            uploadBackupSummaryController.LoadViewModel(status);
            var uploadRunProgressController = new CollectorRunProgressController();
            // The new progress page is loaded with CreatePackage, while the two success pages are
            // loaded with UploadNow and Backup.
            uploadRunProgressController.LoadViewModel(CollectorRunOutputOptions.CreatePackage);
            AppRunner.Settings.CollectorRunProgressController = uploadRunProgressController;
            var uploadSuccessController = new SuccessController();
            uploadSuccessController.LoadViewModel(CollectorRunOutputOptions.UploadNow);
            var backupSuccessController = new SuccessController();
            backupSuccessController.LoadViewModel(CollectorRunOutputOptions.Backup);

            // The summary links to the progress page and to the upload success page; the progress
            // page links only to the backup success page.
            uploadBackupSummaryController.SetChainLinks(uploadRunProgressController, uploadSuccessController);
            uploadRunProgressController.SetChainLinks(backupSuccessController);

            // All four panels go into the grid at once; afterwards only step activation changes,
            // starting with the summary.
            _baseCollectorLayout.grdCollectorProcess.Children.Add(uploadBackupSummaryController.Panel);
            _baseCollectorLayout.grdCollectorProcess.Children.Add(uploadRunProgressController.Panel);
            _baseCollectorLayout.grdCollectorProcess.Children.Add(uploadSuccessController.Panel);
            _baseCollectorLayout.grdCollectorProcess.Children.Add(backupSuccessController.Panel);

            prevProgressPage.SetStepInactive();
            uploadBackupSummaryController.SetStepActive();
        }

        public void HideCollectorProcessHeader()
        {
            _collectorProcessService.HideCollectorProcessHeader();
        }

        private void InitializeCollector()
        {
            // When no entry matches the collection type, FirstOrDefault yields a default entry
            // whose Value is null, and the current asset type is left as it was.
            var assetType =
                CollectionTypeHelper.AssetTypeControllers.Value.FirstOrDefault(w =>
                    w.Key == AppRunner.Settings.CurrentCollectionType);
            if (assetType.Value != null)
            {
                // The previous asset-type controller is disposed before it is replaced, so two are
                // never live through this path.
                var previousType = AppRunner.Settings.CurrentAssetType as IDisposable;
                previousType?.Dispose();

                // Activator.CreateInstance needs a public constructor on AssetTypeType that
                // accepts this controller, and the result must implement IAssetTypeController or
                // the cast throws.
                AppRunner.Settings.CurrentAssetType =
                    (IAssetTypeController)Activator.CreateInstance(assetType.Value.AssetTypeType, this);
            }
        }

        /// <summary>
        /// Returns the index at which the grid's UIElementCollection placed the element.
        /// </summary>
        public int AddChild(UIElement element)
        {
            return _baseCollectorLayout.grdCollectorProcess.Children.Add(element);
        }

        public void RemoveChild(UIElement element)
        {
            _baseCollectorLayout.grdCollectorProcess.Children.Remove(element);
        }
    }
}
