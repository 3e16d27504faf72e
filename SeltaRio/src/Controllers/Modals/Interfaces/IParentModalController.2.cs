/*
 * Modal and connection controller with previous credentials and a settable ConnectionType.
 */
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Controllers.Modals.Interfaces
{
    public interface IParentModalController : IModalController, IConnectionController, IConnectionControllerModal
    {
        ConnectionType Type { get; set; }
    }
}
