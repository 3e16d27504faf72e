namespace SeltaRio.Models.MessageDisplaySettings.Interface
{
    /// <summary>
    /// Contains the modal's window settings
    /// </summary>
    public interface IMessageDisplaySettings
    {
        /// <summary>
        /// Modal Window title
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Modal Window message to display
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Text to display in the default button
        /// </summary>
        public string DefaultButtonText { get; set; }
    }
}
