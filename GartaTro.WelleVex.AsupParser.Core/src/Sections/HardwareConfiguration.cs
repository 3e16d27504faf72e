/*
 * Groups four hardware and network tables under one Section.
 */
using GartaTro.WelleVex.AsupParser.Core.Subsections.HardwareConfiguration;

namespace GartaTro.WelleVex.AsupParser.Core.Sections
{
    public class HardwareConfiguration : Section
    {
        public NetShowConfig NetShowConfig { get; set; }
        public SystemShowPorts SystemShowPorts { get; set; }
        public NetShowSettings NetShowSettings { get; set; }
        public DiskShowHardware DiskShowHardware { get; set; }
    }
}
