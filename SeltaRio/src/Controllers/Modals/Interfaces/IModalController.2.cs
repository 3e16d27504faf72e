namespace SeltaRio.Controllers.Modals.Interfaces
{
    /// <summary>
    /// A controller for either the modal or panel version of a modal
    /// </summary>
    public interface IModalController
    {        
        /// <summary>
        /// Shared by the modal form and the panel form of the same dialog.
        /// </summary>
        void OpenModal();
        void ShowDialogModal();
        void CloseModal();
        void HideModal();
        void RetryConnection();
        /// <summary>
        /// Takes the TextBlock by ref.
        /// </summary>
        void AddHyperlinkText(ref System.Windows.Controls.TextBlock control, string text);
    }
}
