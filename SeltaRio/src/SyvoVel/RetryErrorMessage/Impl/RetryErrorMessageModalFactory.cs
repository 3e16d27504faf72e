/*
 * Creates a new retry window and view model on each call, carrying only the given error text.
 */
namespace SeltaRio.SyvoVel.RetryErrorMessage.Impl
{
    public class RetryErrorMessageModalFactory : IRetryErrorMessageFactory
    {
        public string ErrorMessage { get; set; }

        public IRetryErrorMessageModal Get(string errorMessage)
        {
            return new RetryErrorModal(new RetryErrorMessageViewModel(errorMessage));
        }
    }
}
