/*
 * Step that runs packaging on a worker thread and advances only on success. A cancellation counts
 * as success only when the shared state holds a true IsBeingBackedUp flag. Any other error is
 * logged and shown with a support message, and the collector process is reset with no output
 * option.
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
    public class PackagingController : LinkedListBaseController<_PackagingControl, PackagingService>
    {
        private readonly IStateManager _stateManager;

        public PackagingController(IStateManager stateManager) : base(new _PackagingControl())
        {
            _stateManager = stateManager;
            _service = new PackagingService(this, stateManager);
            _panel.DataContext = _service.GetViewModel();
        }

        protected async override void OnActive()
        {
            // success starts as false, so an error stops the wizard here, as does a false result
            // from the service. A cancelled backup copy still goes on: its upload has finished.
            var success = false;
            try
            {
                success = await Task.Run(async () =>
                {
                    return await _service.InitializePackaging();
                });
            }
            catch (OperationCanceledException)
            {
                AppRunner.Trace.Info($"[{nameof(PackagingController)}].[{nameof(OnActive)}] - Cancelled packaging");
                // Contains is checked first, so a missing key reads as false.
                success = _stateManager.Contains<bool>("IsBeingBackedUp") && _stateManager.Get<bool>("IsBeingBackedUp");
            }
            catch (Exception e)
            {
                AppRunner.Trace.Info($"[{nameof(PackagingController)}].[{nameof(OnActive)}] - Error occurred while packaging", e);
                AppRunner.DisplayErrorMessage(Strings.GetString(Strings.StringIndex.ErrorDuringRunning), Strings.GetString(Strings.StringIndex.ContactE_MMC_Support_Contact), false, false, e);
                AppRunner.ResetCollectorProcess(CollectorRunOutputOptions.None);
            }
            finally
            {
                // Go to next step only when packaging succeeded
                if (success)
                    GoNext(false);
            }
        }
    }
}
