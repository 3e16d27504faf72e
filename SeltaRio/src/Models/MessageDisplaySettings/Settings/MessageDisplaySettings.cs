/*
 * Plain message settings built from only a title and a message, so DefaultButtonText stays null.
 */
using SeltaRio.Models.MessageDisplaySettings.Settings;

using GartaTro.Collector.Common;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Models.MessageDisplaySettings.Settings
{
    [ExcludeFromCodeCoverage]
    public class MessageDisplaySettings : MessageDisplaySettingsBase
    {
        public MessageDisplaySettings(string title, string message) : base(title, message)
        {
        }
    }
}
