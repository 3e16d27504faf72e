/*
 * Four kinds of modal message, from Information to Success.
 */
namespace SeltaRio.Models.ViewModels.Modals
{
    public enum MessageType { Information, Warning, Error, Success }
}
