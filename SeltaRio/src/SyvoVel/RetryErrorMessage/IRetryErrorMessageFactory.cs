/*
 * Creates a retry error modal that shows the given error message.
 */
namespace SeltaRio.SyvoVel.RetryErrorMessage
{
    public interface IRetryErrorMessageFactory
    {
        IRetryErrorMessageModal Get(string errorMessage);
    }
}
