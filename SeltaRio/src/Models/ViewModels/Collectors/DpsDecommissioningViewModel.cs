/*
 * Texts and buttons of the retirement notice shown in place of a data protection collector: the
 * three alternatives (server collector, RVTools upload, Rapid Discovery), the knowledge base link
 * and the close button.
 */
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Collectors
{
    public class DpsDecommissioningViewModel
    {
        public string ParagraphOne { get; set; }
        public string BackupVirtualEnvText { get; set; }
        public string BackupEvtetoText { get; set; }
        public string EvtetoOrRvToolsText { get; set; }
        public string BackupRapidDiscoveryText { get; set; }
        public string KBArticalTextPart1 { get; set; }
        public string KBArticalTextPart2 { get; set; }
        public string OptionHeader1 { get; set; }
        public string OptionHeader2 { get; set; }
        public string OptionHeader3 { get; set; }

        public ButtonObject SyvoVelButton { get; set; }
        public ButtonObject RvToolsButton { get; set; }
        public ButtonObject RapidDiscoveryButton { get; set; }
        public ButtonObject CloseButton { get; set; }
        public ButtonObject KBArticalButton { get; set; }
    }
}
