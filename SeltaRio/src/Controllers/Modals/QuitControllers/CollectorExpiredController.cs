/*
 * Quit-flow prompt about an expired collector, distinct from the start-up controller of the same
 * name. The answer is read back from the service.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.QuitModals;
using SeltaRio.Services.Modals.QuitServices;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Modals.QuitControllers
{
    [ExcludeFromCodeCoverage]
    public class CollectorExpiredController : BaseModalController<CollectorExpiredModal, CollectorExpiredService>
    {
        public CollectorExpiredController() : base()
        {
            _service = new CollectorExpiredService(this);

            _modal = new CollectorExpiredModal()
            {
                DataContext = _service.GetViewModel()
            };
        }

        /// <summary>
        /// Passes the question straight to the service, which holds the state.
        /// </summary>
        public bool IsClosing() => _service.IsClosing();
    }
}
