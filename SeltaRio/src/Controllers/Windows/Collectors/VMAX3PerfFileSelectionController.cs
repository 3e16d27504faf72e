/*
 * Handles a performance file selection step. Each time it becomes active it drops the chosen file
 * if the value stored under "Vmax3_SelectedSymId" differs from "Vmax3_OldSelectedSymId", so the
 * user has to pick again.
 */
using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Collectors;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Controllers.Windows.Collectors
{
    public class VMAX3PerfFileSelectionController : LinkedListBaseController<_VMAX3PerfFileSelection, VMAX3PerfFileSelectionService>
    {
        public VMAX3PerfFileSelectionController() : base(new _VMAX3PerfFileSelection())
        {
            _service = new VMAX3PerfFileSelectionService(this);
            _panel.DataContext = _service.GetViewModel();
            PerfFileSelectionViewModel viewModel = (PerfFileSelectionViewModel)_panel.DataContext;
            // The hyperlink paragraph is added only if the collection type is VMAX_3 when the
            // controller is built.
            if (AppRunner.Settings.CurrentCollectionType == CollectionType.VMAX_3)
                _panel.AddHyperlinkText(ref _panel.txbParagraphOne, viewModel.ParagraphOneText);

        }

        protected override void OnActive()
        {
            PerfFileSelectionViewModel viewModel = (PerfFileSelectionViewModel)_panel.DataContext;
            string selectedSym = AppRunner.Settings.GetFromDataContext<string>("Vmax3_SelectedSymId");
            string oldSelectedSym = AppRunner.Settings.GetFromDataContext<string>("Vmax3_OldSelectedSymId");

            // String != compares values, and two nulls count as equal. Only the first entry is
            // removed.
            if (viewModel.FileSelectionAttribute.Count > 0 && selectedSym != oldSelectedSym)
            {
                viewModel.FileSelectionAttribute.RemoveAt(0);
                // Browse is enabled and Next disabled, so the user cannot move on without choosing
                // a new file.
                viewModel.IsBrowseButtonEnabled = true;
                viewModel.IsNextButtonEnabled = false;
                // The list box is refreshed so it shows the removal.
                _panel.lsbFile.Items.Refresh();
            }
        }
    }
}
