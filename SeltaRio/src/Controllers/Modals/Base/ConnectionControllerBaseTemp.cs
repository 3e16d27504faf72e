/*
 * Adds a settable ConnectionType, fixed by each subclass through the constructor, so callers of
 * IConnectionControllerModalTemp can tell which connection a controller handles.
 */
using SeltaRio.Controllers.Modals.Interfaces;
using SeltaRio.Utility.Enums;
using System.Windows;

namespace SeltaRio.Controllers.Modals.Base
{
    public abstract class ConnectionControllerBaseTemp<TModal, TService> : ConnectionControllerBase<TModal, TService>, IConnectionControllerModalTemp where TModal : Window where TService : IConnectionServiceModal
    {
        public ConnectionType Type { get; set; }

        public ConnectionControllerBaseTemp(ConnectionType type)
        {
            Type = type;
        }
    }
}
