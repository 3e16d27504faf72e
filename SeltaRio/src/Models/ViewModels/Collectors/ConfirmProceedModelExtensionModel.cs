/*
 * A confirmation check box shown on a selection step or under a file or folder step: its text and
 * whether the user ticked it (Next waits for the tick where a step sets one, as the Oracle step does).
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
