/*
 * Extracts network configuration, network settings, disk hardware and system port blocks from the
 * hardware configuration section. It combines their sub-parser results into a
 * HardwareConfiguration record. Each block is found by its exact heading and a dashed underline of
 * the same length. Each helper searches the whole section on its own.
 */
using System.Text.RegularExpressions;
using GartaTro.WelleVex.AsupParser.Core;
using GartaTro.WelleVex.AsupParser.Core.Sections;
using GartaTro.WelleVex.AsupParser.Core.Subsections.HardwareConfiguration;
using GartaTro.WelleVex.AsupParser.Parsers.Subsections.HardwareConfiguration;

namespace GartaTro.WelleVex.AsupParser.Parsers.Sections
{
    public class HardwareConfigurationParser : ParserBase<HardwareConfiguration>
    {
        public HardwareConfigurationParser(string id, string ingest) : base(id, ingest)
        {
        }

        public override HardwareConfiguration Parse()
        {
            var netShowConfig = ParseNetShowConfig();
            var netShowSettings = ParseNetShowSettings();
            var diskShowHardware = ParseDiskShowHardware();
            var systemShowPorts = ParseSystemShowPorts();

            return new HardwareConfiguration
            {
                Id = id,
                Body = ingest,
                NetShowConfig = netShowConfig,
                NetShowSettings = netShowSettings,
                DiskShowHardware = diskShowHardware,
                SystemShowPorts = systemShowPorts
            };
        }

        private NetShowConfig ParseNetShowConfig()
        {
            // The closing newlines are inside the capture, and the greedy \n{3,} takes the whole
            // run, so data ends with at least three newlines. Single blank lines inside the block
            // do not end it.
            var m = Regex.Match(ingest, @"(?s)(Net Show Config)\n-{15}\n(.+?\n{3,})");
            var title = m.Groups[1].Value;
            var data = m.Groups[2].Value;

            return new NetShowConfigParser(title, data).Parse();
        }

        private NetShowSettings ParseNetShowSettings()
        {
            // Here the closing newlines sit outside the group, so data stops before the first
            // blank line and carries no trailing line break. The next two blocks follow the same
            // rule.
            var m = Regex.Match(ingest, @"(?s)(Net Show Settings)\n-{17}\n(.+?)\n{2,}");
            var title = m.Groups[1].Value;
            var data = m.Groups[2].Value;

            return new NetShowSettingsParser(title, data).Parse();
        }

        private DiskShowHardware ParseDiskShowHardware()
        {
            var m = Regex.Match(ingest, @"(?s)(Disk Show Hardware)\n-{18}\n(.+?)\n{2,}");
            var title = m.Groups[1].Value;
            var data = m.Groups[2].Value;

            return new DiskShowHardwareParser(title, data).Parse();
        }

        private SystemShowPorts ParseSystemShowPorts()
        {
            var m = Regex.Match(ingest, @"(?s)(System Show Ports)\n-{17}\n(.+?)\n{2,}");
            var title = m.Groups[1].Value;
            var data = m.Groups[2].Value;

            return new SystemShowPortsParser(title, data).Parse();
        }
    }
}
