/*
 * Quit-flow warning that the collector is expiring. The window binds the service's view model.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.QuitModals;
using SeltaRio.Services.Modals.QuitServices;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Modals.QuitControllers
{
    [ExcludeFromCodeCoverage]
    public class CollectorExpiringWarningController : BaseModalController<CollectorExpiringWarningModal, CollectorExpiringWarningService>
    {
        public CollectorExpiringWarningController() : base()
        {
            _service = new CollectorExpiringWarningService(this);

            _modal = new CollectorExpiringWarningModal()
            {
                DataContext = _service.GetViewModel()
            };
        }

        /// <summary>
        /// The continue-or-not answer lives in the service, which received this controller when it
        /// was created.
        /// </summary>
        public bool IsContinuing() => _service.IsContinuing();
    }
}
