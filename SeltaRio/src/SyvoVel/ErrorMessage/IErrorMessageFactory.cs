/*
 * Creates an error message modal that shows the given error text.
 */
namespace SeltaRio.SyvoVel.ErrorMessage
{
    public interface IErrorMessageFactory
    {
        IErrorMessageModal Get(string errorMessage);
    }
}
