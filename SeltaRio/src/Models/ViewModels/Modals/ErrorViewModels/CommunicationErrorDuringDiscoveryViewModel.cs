/*
 * Holds the text and the retry and cancel commands for a dialog shown after a communication
 * failure. Every property is set by the caller.
 */
using System.Windows.Input;

namespace SeltaRio.Models.ViewModels.Modals.ErrorViewModels
{
    public class CommunicationErrorDuringDiscoveryViewModel
    {
        public string Title { get; set; }
        public string Body { get; set; }
        public string Instructions { get; set; }
        public string RetryButtonText { get; set; }
        public string CancelButtonText { get; set; }
        public ICommand Retry { get; set; }
        public ICommand Cancel { get; set; }
    }
}
