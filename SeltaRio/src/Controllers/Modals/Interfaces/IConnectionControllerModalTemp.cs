/*
 * Adds a settable ConnectionType to the connection modal contract.
 */
using DotNetPLog;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Controllers.Modals.Interfaces
{
    public interface IConnectionControllerModalTemp : IConnectionControllerModal
    {
        ConnectionType Type { get; set; }
    }
}
