/*
 * Creates a RetryErrorModal bound to a new RetryErrorMessageViewModel for the message, so Retry
 * yields DialogResult true and Cancel yields false.
 */
namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.RetryErrorMessage.Impl
{
    public class RetryErrorMessageModalFactory : IRetryErrorMessageFactory
    {
        public string ErrorMessage { get; set; }

        public IRetryErrorMessageModal Get(string errorMessage) => new RetryErrorModal(new RetryErrorMessageViewModel(errorMessage));
    }
}
