/*
 * Message catches a four-asterisk notice line, taking the rest of that line.
 */
namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Subsections.HardwareConfiguration
{
    public static class SystemShowPortsPattern
    {
        public const string Message     = @"\*{4}.*";
    }
}
