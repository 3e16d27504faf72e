/*
 * Clears the legacy PowerMax folder selection when this step becomes active and the selected SymId
 * no longer matches the previously selected one. The panel's view model comes from
 * PowerMaxLegacyFolderSelectionService. On activation, the first chosen folder is dropped, and its
 * files are removed from the shared "FilePath" list in the data context, so that list no longer
 * names files from the dropped folder.
 */
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Helper;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Collectors.Storage.VMAX.PowerMaxLegacy;
using System.Linq;

namespace SeltaRio.Controllers.Windows.Collectors.Storage.VMAX.PowerMaxLegacy
{
    public class PowerMaxLegacyFolderSelectionController : CustomLinkedListController
    {
        private readonly PowerMaxLegacyFolderSelectionService _service;
        public PowerMaxLegacyFolderSelectionController(IStateManager stateManager) : base(new _FolderSelection()) 
        {
            _service = new PowerMaxLegacyFolderSelectionService(this, stateManager);
            _panel.DataContext = _service.GetViewModel();
        }

        protected override void OnActive()
        {
            var vm = (FolderSelectionViewModel)_panel.DataContext;
            var selectedSymId = AppRunner.Settings.GetFromDataContext<string>("VMaxLegacy_SelectedSymId");
            var oldSelectedSymId = AppRunner.Settings.GetFromDataContext<string>("VMaxLegacy_OldSelectedSymId");

            // Acts only when at least one folder is listed and the two SymId settings differ. When
            // the ids are equal, including when both are null, nothing changes.
            if (vm.FolderAttribs.Count > 0 && selectedSymId != oldSelectedSymId)
            {
                // Only index 0 is removed, so each activation drops a single folder.
                var folderToBeRemoved = vm.FolderAttribs[0];
                var filePathList =  DataContexHelper.GetFromDataContextList<string>("FilePath");
                var count = folderToBeRemoved.FilesInFolderDirectory.ToList().Count;
                if (count > 0)
                {
                    foreach (var files in folderToBeRemoved.FilesInFolderDirectory)
                    {
                        if (filePathList !=null &&  filePathList.Count > 0)
                        {
                            filePathList.Remove(files.FilePath);
                        }
                    }
                }
                // The edited list is written back under the same key. The folder is then removed
                // from the view model, and the list box is refreshed by hand.
                DataContexHelper.AddOrUpdateToDataContext("FilePath", filePathList);
                vm.FolderAttribs.RemoveAt(0);
                ((_FolderSelection)_panel).lsbFolder.Items.Refresh();
            }

        }
    }
}
