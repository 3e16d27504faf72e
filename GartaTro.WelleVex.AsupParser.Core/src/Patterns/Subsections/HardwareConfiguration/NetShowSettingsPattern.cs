/*
 * Message matches a notice that starts with four asterisks, up to the end of that line.
 */
namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Subsections.HardwareConfiguration
{
    public static class NetShowSettingsPattern
    {
        public const string Message = @"\*{4}.*";
    }
}
