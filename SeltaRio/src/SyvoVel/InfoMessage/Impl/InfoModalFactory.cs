/*
 * Builds a new info modal window around a fresh view model that holds the given title and message.
 */
namespace SeltaRio.SyvoVel.InfoMessage.Impl
{
    public class InfoModalFactory : IInfoModalFactory
    {
        public IInfoModal Get(string title, string infoMessage)
        {
            return new SeltaRio.Controls.Modals.MessageModals.InfoModal(new InfoModalViewModel(title, infoMessage));
        }
    }
}
