/*
 * The information dialog, as the server flows open it (shown modally, then closed).
 */
using SeltaRio.Controls.Modals;

namespace SeltaRio.SyvoVel.InfoMessage
{
    public interface IInfoModal : IModalWindow
    {
    }
}
