using System;
using System.Threading.Tasks;

using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Pages.Collectors.Shared;
using SeltaRio.Services.Collectors.Common;
using SeltaRio.Services.Collectors.State;

namespace SeltaRio.Controllers.Collectors.Common
{
    /// <summary>
    /// Packaging step; it advances to success when packaging succeeds.
    /// </summary>
    public class PackagingController : LinkedListBaseController<_PackagingControl, PackagingService>
    {
        public PackagingController(IStateManager stateManager) : base(new _PackagingControl())
        {
            _service = new PackagingService(this, stateManager);
            _panel.DataContext = _service.GetViewModel();
        }

        protected async override void OnActive()
        {
            // success starts as true, so an exception, including a cancellation, still advances to
            // the next step. Only a false result from the service stops the wizard here.
            var success = true;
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
            }
            catch (Exception e)
            {
                AppRunner.Trace.Info($"[{nameof(PackagingController)}].[{nameof(OnActive)}] - Error occurred while packaging", e);
            }
            finally
            {
                // Go to next step in anycase
                if (success)
                    GoNext(false);
            }
        }
    }
}
