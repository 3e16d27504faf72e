/*
 * Models a confirmation dialog for creating a support bundle. The constructor creates the three
 * notify objects and both buttons, so none is null when the dialog first binds. Title, Paragraph
 * and CreateEmailText are left for the caller to set.
 */
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Modals.SupportBundle
{
    public class SupportBundleConfirmationViewModel
    {
        public SupportBundleConfirmationViewModel()
        {
            CreateEmailSelected = new NotifyObject<bool>();
            IsProcessing = new NotifyObject<bool>();
            ProcessingText = new NotifyObject<string>();

            CancelButton = new ButtonObject();
            CreateBundleButton = new ButtonObject();
        }
        public string Title { get; set; }
        public string Paragraph { get; set; }
        public string CreateEmailText { get; set; }
        public NotifyObject<bool> CreateEmailSelected { get; set; }
        public NotifyObject<bool> IsProcessing { get; set; }
        public NotifyObject<string> ProcessingText { get; set; }
        public ButtonObject CancelButton { get; set; }
        public ButtonObject CreateBundleButton { get; set; }

    }
}
