/*
 * Holds the captions, toggles and counters for a scan-options step: compressibility analysis with
 * a files-analyzed counter, deduplication, a file buffer size counter, verbose logging and
 * navigation buttons.
 */
using SeltaRio.Models.ViewModels.CustomControls;
using SeltaRio.Utility.CustomObjects;

namespace SeltaRio.Models.ViewModels.Collectors.Dossier
{
    public class ScanOptionsViewModel
    {
        /// <summary>
        /// Only CompressibilityToggled is created and change-notifying. The counters and buttons
        /// stay null until assigned, and DeduplicationToggled and VerboseLoggingToggled are plain
        /// bools that raise no change notice when set.
        /// </summary>
        public ScanOptionsViewModel()
        {
            CompressibilityToggled = new NotifyObject<bool>();
        }

        // Scan Options
        public string ScanOptionsTitle { get; set; }

        public string ScanOptionsDescription { get; set; }

        // Compressibility
        public string CompressibilityToggledTitle { get; set; }

        public string CompressibilityDescription { get; set; }

        public string FilesAnalyzedTitle { get; set; }

        public NumberCounterViewModel FilesAnalyzeCounter { get; set; }

        // Compressibility Analysis Toggle
        public NotifyObject<bool> CompressibilityToggled { get; set; }

        public string CompressibilityToggledText { get; set; }

        // Deduplication
        public bool DeduplicationToggled { get; set; }

        public string DeduplicationToggledTitle { get; set; }

        public string DeduplicationDescription { get; set; }

        // Advanced Settings
        public string AdvancedSettingsTitle { get; set; }

        public string AdvancedSettingDescription { get; set; }

        // File Buffer Size
        public string FileBufferSizeTitle { get; set; }

        public string FileBufferSizeToolTip { get; set; }

        public NumberCounterViewModel FileBufferCounter { get; set; }

        // Verbose Logging
        public bool VerboseLoggingToggled { get; set; }

        public string VerboseLoggingToggledText { get; set; }

        // Button Controls
        public ButtonObject BackButton { get; set; }

        public ButtonObject CancelButton { get; set; }

        public ButtonObject NextButton { get; set; }
    }
}
