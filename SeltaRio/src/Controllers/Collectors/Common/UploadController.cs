/*
 * Upload step that runs streaming on a worker thread and moves on when the service reports
 * success. Any exception is logged and shown with a message chosen by collection type, and the
 * collector process is reset with no output option.
 */
using System;
using System.Threading.Tasks;

using DotNetPLog;

using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Pages.Collectors.Shared;
using SeltaRio.Services.Collectors.Common;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Controllers.Collectors.Common
{
    public class UploadController : LinkedListBaseController<_UploadingControl, UploadInformationService>
    {
        public UploadController(IStateManager stateManager) : base(new _UploadingControl())
        {
            _service = new UploadInformationService(this, stateManager);
            _panel.DataContext = _service.GetViewModel();
        }

        protected async override void OnActive()
        {
            try
            {
                if (await Task.Run(async () =>
                {
                    return await _service.InitializeStreaming();
                }))
                {
                    // A false result leaves the wizard on this step without any error shown.
                    GoNext(false);
                }
            }
            catch (Exception e)
            {
                AppRunner.Trace.Error($"[{nameof(UploadController)}].[{nameof(OnActive)}] - Error during upload", e);
                var message = Strings.GetString(Strings.StringIndex.ContactE_MMC_Support_Contact);
                // One collection type uses its own post-error message instead of the support
                // contact text.
                if (AppRunner.Settings.CurrentCollectionType == CollectionType.SqlServer)
                    message = Strings.GetString(Strings.StringIndex.SqlServerPostErrorMessage);

                AppRunner.DisplayErrorMessage(Strings.GetString(Strings.StringIndex.ErrorDuringRunning), message, false, false, e);
                AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None);
            }
        }
    }
}
