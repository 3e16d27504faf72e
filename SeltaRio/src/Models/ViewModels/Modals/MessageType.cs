/*
 * Kinds of message a modal can show: information, warning, error or success.
 */
namespace SeltaRio.Models.ViewModels.Modals
{
    public enum MessageType
    {
        Information,
        Warning,
        Error,
        Success
    }
}
