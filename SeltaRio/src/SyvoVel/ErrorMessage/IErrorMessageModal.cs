/*
 * The error message dialog, as the server flows open it (shown modally, then closed).
 */
using SeltaRio.Controls.Modals;

namespace SeltaRio.SyvoVel.ErrorMessage
{
    public interface IErrorMessageModal : IModalWindow
    {
    }
}
