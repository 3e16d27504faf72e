/*
 * Cuts hardware sections out of a report, and each title must be followed by an underline of
 * exactly its own length, such as 15 dashes for Net Show Config.
 */
namespace GartaTro.WelleVex.AsupParser.Core.Patterns.Sections
{
    public static class HardwareConfigurationPattern
    {
        public const string NetShowConfig = @"(?s)(Net Show Config)\n-{15}\n(.+?\n{3,})";
        public const string SystemShowPorts = @"(?s)(System Show Ports)\n-{17}\n(.+?)\n{2,}";
        public const string NetShowSettings = @"(?s)(Net Show Settings)\n-{17}\n(.+?)\n{2,}";
        public const string DiskShowHardware = @"(?s)(Disk Show Hardware)\n-{18}\n(.+?)\n{2,}";
    }
}
