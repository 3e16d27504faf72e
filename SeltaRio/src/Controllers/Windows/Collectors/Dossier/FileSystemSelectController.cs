/*
 * Builds the Dossier file-system selection step. The service gets the shared state manager, the
 * panel binds to the service's view model, and the import paragraph is filled with link-aware text
 * from that view model.
 */
using System.Diagnostics.CodeAnalysis;
using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Pages.Collectors.Dossier;
using SeltaRio.Models.ViewModels.Collectors.Dossier;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Services.Windows.Collectors.Dossier;
using SeltaRio.Utility;

namespace SeltaRio.Controllers.Windows.Collectors.Dossier
{
    [ExcludeFromCodeCoverage]
    public class FileSystemSelectController : LinkedListBaseController<_FileSystemSelect, FileSystemSelectService>
    {
        public FileSystemSelectController(IStateManager stateManager)
            : base(new _FileSystemSelect())
        {
            _service = new FileSystemSelectService(this, stateManager);

            // Kept in a local so the same instance feeds both DataContext and the paragraph text,
            // with no cast back from DataContext.
            var viewModel = _service.GetViewModel();

            _panel.DataContext = viewModel;

            ControlExtensions.AddTextWithLinks(_panel.ImportTextParagraph, viewModel.ImportFromFileParagraph);
        }
    }
}
