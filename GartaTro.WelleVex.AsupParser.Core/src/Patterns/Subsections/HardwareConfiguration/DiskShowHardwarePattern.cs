/*
 * Message matches a four-asterisk notice through the end of its line.
 */
namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Subsections.HardwareConfiguration
{
    public static class DiskShowHardwarePattern
    {
        public const string Message = @"\*{4}.*";
    }
}
