/*
 * Controller for the file selection step, binding a _FileSelection panel to the view model built
 * by FileSelectionService.
 */
using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Models.ViewModels.Collectors;
using SeltaRio.Services.Collectors;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Controllers.Windows.Collectors
{
    public class FileSelectionController : LinkedListBaseController<_FileSelection, FileSelectionService>
    {
        /// <summary>
        /// Only wraps a panel supplied by the caller; no service is created and no DataContext is
        /// set here.
        /// </summary>
        public FileSelectionController(_FileSelection fileSelection) : base(fileSelection)
        {
        }

        #region Constructor
        /// <summary>
        /// Builds its own panel, creates a service bound to this controller and uses the service's
        /// view model, requested with false, as the panel's DataContext.
        /// </summary>
        public FileSelectionController() : base(new _FileSelection())
        {
            _service = new FileSelectionService(this);
            _panel.DataContext = _service.GetViewModel(false);

            FileSelectionViewModel viewModel = (FileSelectionViewModel)_panel.DataContext;

            // Reads the global current collection type once, at construction, and only VMAX_1_2
            // gets hyperlink text in the first paragraph.
            if (AppRunner.Settings.CurrentCollectionType == CollectionType.VMAX_1_2)
            {
                _panel.AddHyperlinkText(ref _panel.txbParagraphOne, viewModel.ParagraphOneText);
            }
        }
        #endregion
    }
}
