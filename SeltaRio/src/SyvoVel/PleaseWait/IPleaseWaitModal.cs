/*
 * The please-wait dialog shown while a task finishes.
 */
using SeltaRio.Controls.Modals;

namespace SeltaRio.SyvoVel.PleaseWait
{
    public interface IPleaseWaitModal : IModalWindow
    {
    }
}
