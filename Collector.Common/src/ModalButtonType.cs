namespace Collector.Common
{
    /// <summary>
    /// Common buttons used by modals.
    /// </summary>
    public enum ModalButtonType
    {
        /// <summary>
        /// The modal will present an OK button.
        /// </summary>
        Ok,

        /// <summary>
        /// The modal will present a retry button.
        /// </summary>
        Retry,

        /// <summary>
        /// The modal will present a close (x) button.
        /// </summary>
        Close
    }
}
