/*
 * Contract for creating an information dialog that shows the given message.
 */
namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.InfoMessage
{
    public interface IInfoModalFactory
    {
        IInfoModal Get(string infoMessage);
    }
}
