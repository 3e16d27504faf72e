/*
 * The Active Directory auto-connect progress dialog.
 */
using SeltaRio.Controls.Modals;

namespace SeltaRio.SyvoVel.ADConnectionsProgress
{
    public interface IADConnectionsProgressModal : IModalWindow
    {
    }
}
