/*
 * Progress screen step whose view model is chosen by output option, with progress updates
 * forwarded to its service. The owner calls LoadViewModel first to bind the right model, then
 * reports progress through UpdateProgressBar and UpdateProgressBarStatus.
 */
using DotNetPLog;

using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Windows.Collectors;
using SeltaRio.Models.MessageDisplaySettings.Settings;
using SeltaRio.Services.Collectors.Common;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Utility.Classes;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Handler;
using SeltaRio.Utility.Helper;

using GartaTro.Collector.Common;

namespace SeltaRio.Controllers.Collectors.Common
{
    public class CollectorRunProgressControllerV2 : LinkedListBaseController<_CollectorRunProgressControl, CollectorRunProgressServiceV2>
    {
        public CollectorRunProgressControllerV2(IStateManager stateManager) : base(new _CollectorRunProgressControl())
        {
            _service = new CollectorRunProgressServiceV2(this, stateManager);
        }

        public void LoadViewModel(CollectorRunOutputOptions output)
        {
            // Both upload options share the upload view model. Any option other than these and
            // package creation leaves the current DataContext unchanged.
            if (output == CollectorRunOutputOptions.UploadNow || output == CollectorRunOutputOptions.UploadKit)
            {
                _panel.DataContext = _service.GetUploadNowViewModel();
            }
            else if (output == CollectorRunOutputOptions.CreatePackage)
            {
                _panel.DataContext = _service.GetPackageViewModel();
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
