/*
 * Shows either an error built from the message text alone or an information message with a title.
 */
namespace SeltaRio.SyvoVel.Shared
{
    public interface IMessageDialog
    {
        void ShowError(string message);
        void ShowInfo(string title, string message);
    }
}
