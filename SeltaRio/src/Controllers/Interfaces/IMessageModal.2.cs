/*
 * Modal that takes settings of type TSettings and runs to produce a TReturn.
 */
namespace SeltaRio.Controllers.Interfaces
{
    public interface IMessageModal<TSettings, TReturn>
    {
        void LoadSettings(TSettings settings);

        TReturn RunModal();
    }
}
