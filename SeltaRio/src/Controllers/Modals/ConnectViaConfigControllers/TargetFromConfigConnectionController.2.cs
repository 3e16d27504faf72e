/*
 * Loading-modal controller of ConnectionType.CONFIG. The constructor builds the service with this
 * controller and the optional preConfig, then binds a GenericLoadingModal to its view model;
 * NextConnection forwards to the service.
 */
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.GenericLoadingModal;
using SeltaRio.Helper;
using SeltaRio.Services.Modals.ConnectViaConfigServices;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Settings;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Controllers.Modals.ConnectViaConfigControllers
{
    [ExcludeFromCodeCoverage]
    public class TargetFromConfigConnectionController : ConnectionControllerBaseTemp<GenericLoadingModal, TargetFromConfigConnectionService>
    {
        /// <summary>
        /// preConfig defaults to null and is passed to the service as it is.
        /// </summary>
        public TargetFromConfigConnectionController(PreConfigConnection preConfig = null) : base(ConnectionType.CONFIG)
        {
            _service = new TargetFromConfigConnectionService(this, preConfig);
            _modal = new GenericLoadingModal();
            _modal.DataContext = (_service.GetViewModel());
        }

        public void NextConnection()
        {
            _service.NextConnection();
        }
    }
}
