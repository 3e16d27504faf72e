/*
 * Creates an information modal from a title and message text.
 */
namespace SeltaRio.SyvoVel.InfoMessage
{
    public interface IInfoModalFactory
    {
        IInfoModal Get(string title, string infoMessage);
    }
}
