/*
 * Folder-selection step whose activation removes the first listed folder when the selected
 * identifier in settings differs from the earlier one. It drops that folder's file paths from the
 * shared "FilePath" list and writes the list back. It then removes the folder from the view model
 * and refreshes the list box.
 */
using SeltaRio.Controllers.Collectors.Common;
using SeltaRio.Controls.Common.Validation;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Helper;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Collectors.Storage.VMAX.PowerMaxLegacy;
using SeltaRio.Utility.Common;
using System.Collections.Generic;
using System.Linq;
using static DotNetPLog.Strings;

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
            var viewModel = _panel.DataContext as FolderSelectionViewModel;
            string selectedSymId = AppRunner.Settings.GetFromDataContext<string>("VMaxLegacy_SelectedSymId");
            string selectedOldSymId = AppRunner.Settings.GetFromDataContext<string>("VMaxLegacy_OldSelectedSymId");
            // Runs only when at least one folder is listed and "VMaxLegacy_SelectedSymId" differs
            // from "VMaxLegacy_OldSelectedSymId"; two null values count as equal.
            if (viewModel.FolderAttribs.Count > 0 && selectedSymId != selectedOldSymId)
            {
                var _folderAttribs = viewModel.FolderAttribs[0];
                List<string> folderList = DataContexHelper.GetFromDataContextList<string>("FilePath");
                if (_folderAttribs.FilesInFolderDirectory.ToList().Count > 0)
                {
                    foreach (var item in _folderAttribs.FilesInFolderDirectory)
                    {
                        // A null or empty shared list skips removal; List.Remove drops only the
                        // first matching path and ignores paths that are not present.
                        if(folderList != null && folderList.Count > 0)
                        {
                            folderList.Remove(item.FilePath);
                        }
                    }
                }

                DataContexHelper.AddOrUpdateToDataContext("FilePath", folderList);
                // Only index 0 is removed, so with two folders listed the second one stays.
                viewModel.FolderAttribs.RemoveAt(0);
                (_panel as _FolderSelection).lsbFolder.Items.Refresh();
            }

        }
    }
}
