namespace SeltaRio.Controllers.Interfaces
{
    /// <summary>
    /// Controls message box display and collects input (if necessary) before closing
    /// </summary>
    /// <typeparam name="TSettings">Message display settings</typeparam>
    public interface IMessageModal<TSettings, TReturn>
    {
        /// <summary>
        /// Assigns modal window settings
        /// </summary>
        /// <param name="settings">Settings object</param>
        void LoadSettings(TSettings settings);

        /// <summary>
        /// Shows the modal window and collects user input.
        /// After user input is collected, the modal closes.
        /// Returns the message modal's result.
        /// </summary>
        /// <returns>Message modal result</returns>
        TReturn RunModal();
    }
}
