/*
 * Controller for the new-version-available modal. The service builds the window's view model and
 * also supplies the answer returned by ShouldPerformUpdate.
 */
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.QuitModals;
using SeltaRio.Models;
using SeltaRio.Services.Modals.SoftwareUpdateServices;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Modals.SoftwareUpdate
{
    [ExcludeFromCodeCoverage]
    public class NewVersionAvailableController : BaseModalController<NewVersionAvailableModal, NewVersionAvailableService>
    {
        #region Constructors
        public NewVersionAvailableController()
        {
            _service = new NewVersionAvailableService(this);
            _modal = new NewVersionAvailableModal
            {
                DataContext = _service.GetViewModel()
            };
        }
        #endregion
        #region Public Methods
        public bool ShouldPerformUpdate()
        {
            // Purely forwarded; the controller keeps no state of its own for this answer.
            return _service.ShouldPerformUpdate();
        }
        #endregion
    }
}
