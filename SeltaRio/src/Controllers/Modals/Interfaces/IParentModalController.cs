/*
 * Combines the modal, connection and previous-credential contracts under one interface with a
 * settable ConnectionType.
 */
using SeltaRio.Utility.Enums;

namespace SeltaRio.Controllers.Modals.Interfaces
{
    public interface IParentModalController : IModalController, IConnectionController, IConnectionControllerModal
    {
        ConnectionType Type { get; set; }
    }
}
