/*
 * Bindable connecting text, status text and progress value for a connection modal's view.
 */
namespace SeltaRio.Controllers.Modals.Interfaces
{
    public interface IConnectionViewModelModal
    {
        string ConnectingText { get; set; }
        public string Status { get; set; }
        public int Progress { get; set; }
    }
}
