/*
 * Same three bindable members as IConnectionViewModelModal: connecting text, status and progress.
 */
namespace SeltaRio.Controllers.Modals.Interfaces
{
    public interface IModalViewModel
    {
        string ConnectingText { get; set; }
        public string Status { get; set; }
        public int Progress { get; set; }
    }

}
