/*
 * Carries the text, toggles and counters for the scan options step: compressibility and
 * deduplication analysis, files analyzed, file buffer size, verbose logging, and the back, cancel
 * and next buttons. Only CompressibilityToggled is a change-notifying value. DeduplicationToggled
 * and VerboseLoggingToggled are plain booleans, so they do not raise change notifications.
 */
using SeltaRio.Models.ViewModels.CustomControls;
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Collectors.Dossier
{
    public class ScanOptionsViewModel
    {
        /// <summary>
        /// Only CompressibilityToggled is created here. Both counters and all three buttons stay
        /// null until they are assigned.
        /// </summary>
        public ScanOptionsViewModel()
        {
            CompressibilityToggled = new NotifyObject<bool>();
        }

        public string ScanOptionsTitle { get; set; }
        public string ScanOptionsDescription { get; set; }
        public string CompressibilityToggledTitle { get; set; }
        public string CompressibilityDescription { get; set; }
        public string FilesAnalyzedTitle { get; set; }
        public global::SeltaRio.Models.ViewModels.CustomControls.NumberCounterViewModel FilesAnalyzeCounter { get; set; }
        public NotifyObject<bool> CompressibilityToggled { get; set; }
        public string CompressibilityToggledText { get; set; }
        public bool DeduplicationToggled { get; set; }
        public string DeduplicationToggledTitle { get; set; }
        public string DeduplicationDescription { get; set; }
        public string AdvancedSettingsTitle { get; set; }
        public string AdvancedSettingDescription { get; set; }
        public string FileBufferSizeTitle { get; set; }
        public string FileBufferSizeToolTip { get; set; }
        public NumberCounterViewModel FileBufferCounter { get; set; }
        public bool VerboseLoggingToggled { get; set; }
        public string VerboseLoggingToggledText { get; set; }
        public ButtonObject BackButton { get; set; }
        public ButtonObject CancelButton { get; set; }
        public ButtonObject NextButton { get; set; }
    }
}
