/*
 * Controller for the import path summary modal. The service is created at once, while the modal
 * appears only when SetDataContext is called.
 */
using System.Diagnostics.CodeAnalysis;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.Dossier;
using SeltaRio.Models.ViewModels.Modals.Dossier;
using SeltaRio.Services.Modals.Dossier;

namespace SeltaRio.Controllers.Modals.Dossier
{
    [ExcludeFromCodeCoverage]
    public class ImportPathSummaryController : BaseModalController<ImportPathSummaryModal, ImportPathSummaryService>
    {
        public ImportPathSummaryController()
        {
            _service = new ImportPathSummaryService(this);
        }

        /// <summary>
        /// Call this before opening. A repeated call discards the previous modal instance.
        /// </summary>
        public void SetDataContext(ImportPathSummaryViewModel viewModel)
        {
            _modal = new ImportPathSummaryModal
            {
                DataContext = _service.GetViewModel(viewModel)
            };
        }
    }
}
