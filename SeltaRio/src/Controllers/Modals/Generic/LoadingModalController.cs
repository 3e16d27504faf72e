/*
 * Shows a loading modal bound either to a caller-supplied view model or to one the service
 * supplies.
 */
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.Generic;
using SeltaRio.Models.ViewModels.Modals.Generic;
using SeltaRio.Services.Modals.Generic;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Modals.Generic
{
    [ExcludeFromCodeCoverage]
    public class LoadingModalController : BaseModalController<LoadingModal, LoadingModalService>
    {
        public LoadingModalController(LoadingModalViewModel vm) : base()
        {
            _service = new LoadingModalService(this);
            // A null argument falls back to the service's default view model, so the window never
            // binds to null from this path.
            if (vm == null) { vm = _service.GetViewModel(); }

            _modal = new LoadingModal();
            _modal.DataContext = vm;
        }
    }
}
