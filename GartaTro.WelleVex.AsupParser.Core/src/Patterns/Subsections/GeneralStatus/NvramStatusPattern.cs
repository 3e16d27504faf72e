/*
 * Message ends at the line's last non-whitespace character, and NvramBatteryTable takes everything
 * after its heading.
 */
namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Subsections.GeneralStatus
{
    public static class NvramStatusPattern
    {
        public const string Message                 = @"\*{4}.+[^\s]";
        public const string NvramBatteryTable       = @"(?s)(?:NVRAM\sBatteries:)\n(.*)";
    }
}
