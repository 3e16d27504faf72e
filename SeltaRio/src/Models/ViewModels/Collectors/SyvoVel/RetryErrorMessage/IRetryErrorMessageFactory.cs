/*
 * Contract for creating a retry dialog that shows the given error message.
 */
namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.RetryErrorMessage
{
    public interface IRetryErrorMessageFactory
    {
        IRetryErrorMessageModal Get(string errorMessage);
    }
}
