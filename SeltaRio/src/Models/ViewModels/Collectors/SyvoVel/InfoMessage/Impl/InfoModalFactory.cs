/*
 * Creates an InfoModal bound to a fresh InfoModalViewModel that carries the given message text.
 */
using SeltaRio.Controls.Modals.MessageModals;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.InfoMessage.Impl
{
    public class InfoModalFactory : IInfoModalFactory
    {
        public IInfoModal Get(string infoMessage) => new InfoModal(new InfoModalViewModel(infoMessage));
    }
}
