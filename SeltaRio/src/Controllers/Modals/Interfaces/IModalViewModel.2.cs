/*
 * Modal view model with connecting text, status text and integer progress.
 */
namespace SeltaRio.Controllers.Modals.Interfaces
{
    public interface IModalViewModel
    {
        string ConnectingText { get; set; }

        string Status { get; set; }

        int Progress { get; set; }
    }
}
