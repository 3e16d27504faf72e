/*
 * Warning window settings that add nothing to the base; both constructors pass their arguments
 * straight through, so the base's caption rules apply.
 */
using SeltaRio.Models.MessageDisplaySettings.Settings;

using GartaTro.Collector.Common;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Models.MessageDisplaySettings.Settings
{
    [ExcludeFromCodeCoverage]
    public class WarningDisplaySettings : MessageDisplaySettingsBase
    {
        public WarningDisplaySettings(string title, string message, ModalButtonType buttonType = ModalButtonType.OK) : base(title, message, buttonType)
        {
        }

        public WarningDisplaySettings(string title, string message, string defaultButtonText) : base(title, message, defaultButtonText)
        {
        }
    }
}
