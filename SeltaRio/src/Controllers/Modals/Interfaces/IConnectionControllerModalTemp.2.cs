/*
 * Connection modal controller that also exposes a settable ConnectionType.
 */
using SeltaRio.Utility.Enums;
using System;

namespace SeltaRio.Controllers.Modals.Interfaces
{
    public interface IConnectionControllerModalTemp : IConnectionControllerModal
    {
        ConnectionType Type { get; set; }
    }
}
