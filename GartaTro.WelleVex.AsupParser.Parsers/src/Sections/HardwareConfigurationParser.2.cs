/*
 * Parses the hardware-configuration section of an ASUP report into a `HardwareConfiguration` model
 * with four blocks. Each helper matches one heading, requires an underline whose dash count equals
 * the heading's length, and passes the heading and body text to a sub-parser. The helpers only
 * read the shared `ingest` string and run independently before `Parse` builds the model along with
 * the id and raw text.
 */
using System.Text.RegularExpressions;

using GartaTro.WelleVex.AsupParser.Core;
using GartaTro.WelleVex.AsupParser.Core.Sections;
using GartaTro.WelleVex.AsupParser.Core.Subsections.HardwareConfiguration;
using GartaTro.WelleVex.AsupParser.Parsers.Subsections.HardwareConfiguration;

namespace GartaTro.WelleVex.AsupParser.Parsers.Sections
{
    /// <summary>
    /// Parser that understands the flesh and bones
    /// of a `HardwareConfiguration` section from an ASUP file
    /// </summary>
    public class HardwareConfigurationParser : ParserBase<HardwareConfiguration>
    {
        /// <summary>
        /// Constructs an instance for an ASUP  `HardwareConfiguration` section
        /// </summary>
        /// <param name="id">Section ID</param>
        /// <param name="ingest">Section of string to parse</param>
        public HardwareConfigurationParser(string id, string ingest) : base(id, ingest)
        {
        }

        /// <summary>
        ///  Retrieves a provider `HardwareConfiguration` model
        ///  that's been filled with settings and values
        ///  from the ASUP contents.
        /// </summary>
        /// <returns>`HardwareConfiguration`</returns>
        public override HardwareConfiguration Parse()
        {
            // The order here does not matter, since each helper re-searches `ingest` from its
            // start.
            var netShowConfig = ParseNetShowConfig();
            var netShowSettings = ParseNetShowSettings();
            var diskShowHardware = ParseDiskShowHardware();
            var systemShowPorts = ParseSystemShowPorts();

            return new HardwareConfiguration {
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
            // The 15 dashes match "Net Show Config" (3 + 1 + 4 + 1 + 6). The body ends at the
            // first run of three or more newlines and, unlike the other blocks here, keeps that
            // whole run inside the group. Single blank lines in the block are kept.
            var match = Regex.Match(ingest, @"(?s)(Net Show Config)\n-{15}\n(.+?\n{3,})");
            var title = match.Groups[1].Value;
            var items = match.Groups[2].Value;

            var netShowConfig = new NetShowConfigParser(title, items).Parse();

            return netShowConfig;
        }

        private NetShowSettings ParseNetShowSettings()
        {
            // The 17 dashes match "Net Show Settings". The body ends at the first blank line, and
            // the newlines are left out of the group.
            var match = Regex.Match(ingest, @"(?s)(Net Show Settings)\n-{17}\n(.+?)\n{2,}");
            var title = match.Groups[1].Value;
            var items = match.Groups[2].Value;

            var netShowSettings = new NetShowSettingsParser(title, items).Parse();

            return netShowSettings;
        }

        private DiskShowHardware ParseDiskShowHardware()
        {
            // The 18 dashes match "Disk Show Hardware", and the body ends the same way as in Net
            // Show Settings.
            var match = Regex.Match(ingest, @"(?s)(Disk Show Hardware)\n-{18}\n(.+?)\n{2,}");
            var title = match.Groups[1].Value;
            var items = match.Groups[2].Value;

            var diskShowHardware = new DiskShowHardwareParser(title, items).Parse();

            return diskShowHardware;
        }

        private SystemShowPorts ParseSystemShowPorts()
        {
            // The 17 dashes match "System Show Ports", which is the same length as "Net Show
            // Settings". Only the heading text tells the two blocks apart.
            var match = Regex.Match(ingest, @"(?s)(System Show Ports)\n-{17}\n(.+?)\n{2,}");
            var title = match.Groups[1].Value;
            var items = match.Groups[2].Value;

            var systemShowPorts = new SystemShowPortsParser(title, items).Parse();

            return systemShowPorts;
        }
    }
}
