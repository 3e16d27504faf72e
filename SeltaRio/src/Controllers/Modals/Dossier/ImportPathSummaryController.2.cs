/*
 * Wraps the import-path summary modal. The constructor only creates the service; SetDataContext
 * builds the window from the given view model.
 */
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.Dossier;
using SeltaRio.Models.ViewModels.Modals.Dossier;
using SeltaRio.Services.Modals.Dossier;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Modals.Dossier
{
    [ExcludeFromCodeCoverage]
    public class ImportPathSummaryController : BaseModalController<ImportPathSummaryModal, ImportPathSummaryService>
    {
        public ImportPathSummaryController() : base()
        {
            _service = new ImportPathSummaryService(this);
        }

        /// <summary>
        /// Each call creates a new window, so it has to run before the modal is opened and again
        /// for every new view model.
        /// </summary>
        public void SetDataContext(ImportPathSummaryViewModel viewModel)
        {
            _modal = new ImportPathSummaryModal()
            {
                DataContext = _service.GetViewModel(viewModel)
            };
        }
    }
}
