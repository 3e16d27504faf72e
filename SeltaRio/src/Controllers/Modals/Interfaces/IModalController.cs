/*
 * Modal window lifecycle plus retry, and AddHyperlinkText, which takes the TextBlock by ref so the
 * callee may replace the caller's reference.
 */
using System.Windows.Controls;

namespace SeltaRio.Controllers.Modals.Interfaces
{
    public interface IModalController
    {
        void OpenModal();

        void ShowDialogModal();

        void CloseModal();

        void HideModal();

        void RetryConnection();

        void AddHyperlinkText(ref TextBlock control, string text);
    }
}
