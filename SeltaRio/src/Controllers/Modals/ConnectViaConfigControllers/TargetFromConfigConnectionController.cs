/*
 * Connects to targets described by configuration, showing a generic loading modal under the CONFIG
 * connection type. An optional PreConfigConnection goes straight to the service. NextConnection
 * asks the service to move to the next configured target.
 */
using System.Diagnostics.CodeAnalysis;
using DotNetPLog;
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.GenericLoadingModal;
using SeltaRio.Services.Modals.ConnectViaConfigServices;
using SeltaRio.Utility.Enums;
using SeltaRio.Utility.Settings;

namespace SeltaRio.Controllers.Modals.ConnectViaConfigControllers
{
    [ExcludeFromCodeCoverage]
    public class TargetFromConfigConnectionController :
            ConnectionControllerBaseTemp<GenericLoadingModal, TargetFromConfigConnectionService>
    {
        #region Constructors
        /// <summary>
        /// preConfig defaults to null and is handed on as is; no check happens here.
        /// </summary>
        public TargetFromConfigConnectionController(PreConfigConnection preConfig = null) : base(ConnectionType.CONFIG)
        {
            _service = new TargetFromConfigConnectionService(this, preConfig);
            _modal = new GenericLoadingModal();
            _modal.DataContext = _service.GetViewModel();
        }
        #endregion Constructors

        #region Methods
        public void NextConnection()
        {
            _service.NextConnection();
        }
        #endregion Methods
    }
}
