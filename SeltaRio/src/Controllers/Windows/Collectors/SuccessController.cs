/*
 * Shows the final success step, choosing its view model from the collection's output option when
 * LoadViewModel is called.
 */
using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Services.Collectors.Shared;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Controllers.Windows.Collectors
{
    public class SuccessController : LinkedListBaseController<_SuccessControl, SuccessService>
    {
        public SuccessController() : base(new _SuccessControl())
        {
            _service = new SuccessService(this);
        }

        public void LoadViewModel(CollectorRunOutputOptions output)
        {
            // Both upload options get the upload view model, and its first paragraph is rendered
            // as hyperlinked text; the cast requires GetUploadNowViewModel to return a
            // SuccessViewModel.
            if (output == CollectorRunOutputOptions.UploadKit || output == CollectorRunOutputOptions.UploadNow)
            {
                _panel.DataContext = _service.GetUploadNowViewModel(output);
                var viewModel = (Models.ViewModels.Collectors.SuccessViewModel)_panel.DataContext;
                _panel.AddHyperlinkText(ref _panel.txbParagraphOne, viewModel.ParagraphOneText);
                return;
            }
            if (output == CollectorRunOutputOptions.CreatePackage)
            {
                _panel.DataContext = _service.GetPackageViewModel();
                return;
            }
            // Each branch returns after setting the DataContext; an output matching none of the
            // four options leaves the previous DataContext in place.
            if (output == CollectorRunOutputOptions.Backup)
            {
                _panel.DataContext = _service.GetBackupViewModel();
                return;
            }
            if (output == CollectorRunOutputOptions.InventoryMode)
            {
                _panel.DataContext = _service.GetInventoryViewModel();
                return;
            }
        }

    }
}
