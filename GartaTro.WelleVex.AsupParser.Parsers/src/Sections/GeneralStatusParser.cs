/*
 * Splits the general status section into nine blocks, from system availability through enclosures,
 * replication, NVRAM, CIFS shares and network hardware to current alerts. It gathers the
 * sub-parser results into one GeneralStatus record with the section id and raw text. Every helper
 * runs an independent regex over the whole section, so their call order does not change the
 * result. A missing heading leaves the sub-parser with empty title and data.
 */
using System.Text.RegularExpressions;
using GartaTro.WelleVex.AsupParser.Core;
using GartaTro.WelleVex.AsupParser.Core.Sections;
using GartaTro.WelleVex.AsupParser.Core.Subsections.GeneralStatus;
using GartaTro.WelleVex.AsupParser.Parsers.Subsections.GeneralStatus;

namespace GartaTro.WelleVex.AsupParser.Parsers.Sections
{
    public class GeneralStatusParser : ParserBase<GeneralStatus>
    {
        public GeneralStatusParser(string id, string ingest) : base(id, ingest)
        {
        }

        public override GeneralStatus Parse()
        {
            var systemAvailabilityMetric = ParseSystemAvailabilityMetric();
            var enclosureShowSummary = ParseEnclosureShowSummary();
            var enclosureShowAll = ParseEnclosureShowAll();
            var enclosureShowTopology = ParseEnclosureShowTopology();
            var replicationStatus = ParseReplicationStatus();
            var nvramStatus = ParseNvramStatus();
            var cifsShares = ParseCifsShares();
            var netShowHardware = ParseNetShowHardware();
            var currentAlerts = ParseCurrentAlerts();

            return new GeneralStatus
            {
                Id = id,
                Body = ingest,
                SystemAvailabilityMetric = systemAvailabilityMetric,
                EnclosureShowSummary = enclosureShowSummary,
                EnclosureShowAll = enclosureShowAll,
                EnclosureShowTopology = enclosureShowTopology,
                CurrentAlerts = currentAlerts,
                ReplicationStatus = replicationStatus,
                NvramStatus = nvramStatus,
                CifsShares = cifsShares,
                NetShowHardware = netShowHardware
            };
        }

        private CurrentAlerts ParseCurrentAlerts()
        {
            // The skip group takes any text up to the next newline, which passes over the dashes
            // line whatever its length. Because \s also matches a line break, the heading words
            // may sit on separate lines. Data stops before the first blank line.
            var m = Regex.Match(ingest, @"(?s)(Current\sAlerts)(?:.+?\n)(.+?)\n{2}");
            var title = m.Groups[1].Value;
            var data = m.Groups[2].Value;

            return new CurrentAlertsParser(title, data).Parse();
        }

        private SystemAvailabilityMetric ParseSystemAvailabilityMetric()
        {
            var m = Regex.Match(ingest, @"(?s)(System\sAvailability\sMetric)(?:.+?\n)(.+?)\n{2}");
            var title = m.Groups[1].Value;
            var data = m.Groups[2].Value;

            return new SystemAvailabilityMetricParser(title, data).Parse();
        }

        private EnclosureShowSummary ParseEnclosureShowSummary()
        {
            var m = Regex.Match(ingest, @"(?s)(Enclosure\sShow\sSummary)(?:.+?\n)(.+?)\n{2}");
            var title = m.Groups[1].Value;
            var data = m.Groups[2].Value;

            return new EnclosureShowSummaryParser(title, data).Parse();
        }

        private EnclosureShowAll ParseEnclosureShowAll()
        {
            var m = Regex.Match(ingest, @"(?s)(Enclosure\sShow\sAll)(?:.+?\n)(.+?)\n{2}");
            var title = m.Groups[1].Value;
            var data = m.Groups[2].Value;

            return new EnclosureShowAllParser(title, data).Parse();
        }

        private EnclosureShowTopology ParseEnclosureShowTopology()
        {
            // Only this block in the section demands an exact 23-dash underline and plain single
            // spaces between the heading words.
            var m = Regex.Match(ingest, @"(?s)(Enclosure Show Topology)\n-{23}\n(.+?)\n{2}");
            var title = m.Groups[1].Value;
            var data = m.Groups[2].Value;

            return new EnclosureShowTopologyParser(title, data).Parse();
        }

        private ReplicationStatus ParseReplicationStatus()
        {
            // Ends at the first run of three or more newlines, so entries separated by a single
            // blank line stay together in data.
            var m = Regex.Match(ingest, @"(?s)(Replication\sStatus)(?:.+?\n)(.+?)\n{3,}");
            var title = m.Groups[1].Value;
            var data = m.Groups[2].Value;

            return new ReplicationStatusParser(title, data).Parse();
        }

        private NvramStatus ParseNvramStatus()
        {
            // The greedy body in singleline mode takes everything after the underline to the end
            // of the section, including any blocks that follow.
            var m = Regex.Match(ingest, @"(?s)(NVRAM\sStatus)\n-{12}\n(.*)");
            var title = m.Groups[1].Value;
            var data = m.Groups[2].Value;

            return new NvramStatusParser(title, data).Parse();
        }

        private CifsShares ParseCifsShares()
        {
            // The body extends to the blank line before the next block heading or the end of the
            // section, so share entries separated by blank lines end up in one data string.
            var m = Regex.Match(ingest, @"(?s)(CIFS\sShares)(?:.+?\n)(.+?)(?:\n{2}(?=System\sAvailability\sMetric|Enclosure\sShow|Replication\sStatus|NVRAM\sStatus|Net\sShow\sHardware|Current\sAlerts)|\z)");
            var title = m.Groups[1].Value;
            var data = m.Groups[2].Value;

            return new CifsSharesParser(title, data).Parse();
        }

        private NetShowHardware ParseNetShowHardware()
        {
            var m = Regex.Match(ingest, @"(?s)(Net\sShow\sHardware)(?:.+?\n)(.+?)\n{2}");
            var title = m.Groups[1].Value;
            var data = m.Groups[2].Value;

            return new NetShowHardwareParser(title, data).Parse();
        }
    }
}
