/*
 * A confirmation check box shown on a selection step: its description text and whether the user
 * ticked it (the Oracle step will not go on until it is ticked).
 */
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Collectors
{
    public class ConfirmProceedModelExtensionModel
    {
        public NotifyObject<bool> OptionChecked { get; set; }
        public string OptionDescription { get; set; }
    }
}
