/*
 * Contract for creating an error dialog that shows the given message.
 */
namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.ErrorMessage
{
    public interface IErrorMessageFactory
    {
        IErrorMessageModal Get(string errorMessage);
    }
}
