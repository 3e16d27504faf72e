/*
 * Backs the save-file page of the Kubernetes flow (.siokit, or .xlsx in inventory mode). It has the
 * shape of the shared SaveFileViewModel, plus the title/description setters and the check of the
 * chosen folder and name that its SaveSiokitService calls.
 */
using SeltaRio.Models.ViewModels.Collectors.Common;

namespace SeltaRio.Models.ViewModels.Collectors.Kubernetes
{
    public class SaveSiokitViewModel : SaveFileViewModel
    {
        public void SetTitle(string title)
        {
            Title.Value = title;
        }

        public void SetDescription(string description)
        {
            Description.Value = description;
        }

        public bool VerifyFileValues()
        {
            // The base checks read the folder from SaveToTextBox; this page keeps it in SaveFilePath.
            SaveToTextBox = SaveFilePath;
            return IsValid();
        }
    }
}
