/*
 * Runs the progress step shown while a collection executes: LoadViewModel picks an upload or
 * package view model from the chosen output, and progress-bar updates are passed to the service
 * that owns that view model.
 */
using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Services.Collectors.Shared;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Controllers.Windows.Collectors
{
    public class CollectorRunProgressController : LinkedListBaseController<_CollectorRunProgressControl, CollectorRunProgressService>
    {
        public CollectorRunProgressController() : base(new _CollectorRunProgressControl())
        {
            _service = new CollectorRunProgressService(this);
        }

        public void LoadViewModel(CollectorRunOutputOptions output)
        {
            // UploadNow and UploadKit share one view model; an output other than these and
            // CreatePackage leaves the DataContext unchanged.
            if (output == CollectorRunOutputOptions.UploadNow || output == CollectorRunOutputOptions.UploadKit)
            {
                _panel.DataContext = _service.GetUploadNowViewModel();
                return;
            }
            if (output == CollectorRunOutputOptions.CreatePackage)
            {
                _panel.DataContext = _service.GetPackageViewModel();
                return;
            }
        }

        public void UpdateProgressBar(double updateValue)
        {
            _service.UpdateProgressBar(updateValue);
        }

        public void UpdateProgressBarStatus(ProgressStatus status)
        {
            _service.UpdateProgressBarStatus(status);
        }
    }
}
