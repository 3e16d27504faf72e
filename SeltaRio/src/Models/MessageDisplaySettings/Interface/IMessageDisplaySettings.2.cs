/*
 * Message settings made of a title, a message and a default button text.
 */
using SeltaRio.Controllers.Collectors;

namespace SeltaRio.Models.MessageDisplaySettings.Interface
{
    public interface IMessageDisplaySettings
    {
        string Title { get; set; }
        string Message { get; set; }
        string DefaultButtonText { get; set; }
    }
}
