/*
 * Parses the general-status section of an ASUP report into a `GeneralStatus` model. Each private
 * helper finds one block heading in the shared `ingest` string with a regex and hands the heading
 * and the body text to that block's sub-parser. The helpers only read `ingest`, so their call
 * order does not affect the result. Block ends are found by blank-line runs, an underline length,
 * or, for CIFS shares, a list of known following headings.
 */
using System.Text.RegularExpressions;

using GartaTro.WelleVex.AsupParser.Core;
using GartaTro.WelleVex.AsupParser.Core.Sections;
using GartaTro.WelleVex.AsupParser.Core.Subsections.GeneralStatus;
using GartaTro.WelleVex.AsupParser.Parsers.Subsections.GeneralStatus;

namespace GartaTro.WelleVex.AsupParser.Parsers.Sections
{
    /// <summary>
    /// Parser that understands the flesh and bones
    /// of a `GeneralStatus` section from an ASUP file
    /// </summary>
    public class GeneralStatusParser : ParserBase<GeneralStatus>
    {
        /// <summary>
        /// Constructs an instance for an ASUP  `GeneralStatus` section
        /// </summary>
        /// <param name="id">Section ID</param>
        /// <param name="ingest">Section of string to parse</param>
        public GeneralStatusParser(string id, string ingest) : base(id, ingest)
        {
        }

        /// <summary>
        ///  Retrieves a provider `GeneralStatus` model
        ///  that's been filled with settings and values
        ///  from the ASUP contents.
        /// </summary>
        /// <returns>`GeneralStatus`</returns>

        public override GeneralStatus Parse()
        {
            // The calls run in a different order from the model's properties. This makes no
            // difference, because no helper depends on another's result.
            var enclosureShowSummary = ParseEnclosureShowSummary();
            var enclosureShowAll = ParseEnclosureShowAll();
            var enclosureShowTopology = ParseEnclosureShowTopology();
            var replicationStatus = ParseReplicationStatus();
            var nvramStatus = ParseNvramStatus();
            var CifsShares = ParseCifsShares();
            var netShowHardware = ParseNetShowHardware();
            var currentAlerts = ParseCurrentAlerts();

            return new GeneralStatus {
                Id = id,
                Body = ingest,
                EnclosureShowSummary = enclosureShowSummary,
                EnclosureShowAll = enclosureShowAll,
                EnclosureShowTopology = enclosureShowTopology,
                CurrentAlerts = currentAlerts,
                ReplicationStatus = replicationStatus,
                NvramStatus = nvramStatus,
                CifsShares = CifsShares,
                NetShowHardware = netShowHardware
            };
        }

        private CurrentAlerts ParseCurrentAlerts()
        {
            // After "Current Alerts", at least one character and everything through the next
            // newline are skipped, which drops the underline line when the heading ends its line.
            // The body is the lazy text up to the first blank line, excluding the newlines.
            // Enclosure Show Summary and Enclosure Show All use the same shape.
            var match = Regex.Match(ingest, @"(?s)(Current\sAlerts)(?:.+?\n)(.+?)\n{2}");
            var title = match.Groups[1].Value;
            var items = match.Groups[2].Value;

            var currentAlerts = new CurrentAlertsParser(title, items).Parse();

            return currentAlerts;
        }

        private EnclosureShowSummary ParseEnclosureShowSummary()
        {
            var match = Regex.Match(ingest, @"(?s)(Enclosure\sShow\sSummary)(?:.+?\n)(.+?)\n{2}");
            var title = match.Groups[1].Value;
            var items = match.Groups[2].Value;

            var enclosureShowSummary = new EnclosureShowSummaryParser(title, items).Parse();

            return enclosureShowSummary;
        }

        private EnclosureShowAll ParseEnclosureShowAll()
        {
            var match = Regex.Match(ingest, @"(?s)(Enclosure\sShow\sAll)(?:.+?\n)(.+?)\n{2}");
            var title = match.Groups[1].Value;
            var items = match.Groups[2].Value;

            var enclosureShowAll = new EnclosureShowAllParser(title, items).Parse();

            return enclosureShowAll;
        }

        private EnclosureShowTopology ParseEnclosureShowTopology()
        {
            // The 23 dashes are the length of "Enclosure Show Topology" (9 + 1 + 4 + 1 + 8).
            var match = Regex.Match(ingest, @"(?s)(Enclosure Show Topology)\n-{23}\n(.+?)\n{2}");
            var title = match.Groups[1].Value;
            var items = match.Groups[2].Value;

            var enclosureShowTopology = new EnclosureShowTopologyParser(title, items).Parse();

            return enclosureShowTopology;
        }

        private ReplicationStatus ParseReplicationStatus()
        {
            // The body only ends where three or more newlines follow, so replication entries
            // separated by single blank lines stay in one block. Without such a run the match
            // fails.
            var match = Regex.Match(ingest, @"(?s)(Replication\sStatus)(?:.+?\n)(.+?)\n{3,}");
            var title = match.Groups[1].Value;
            var items = match.Groups[2].Value;

            var replication = new ReplicationStatusParser(title, items).Parse();

            return replication;
        }

        private NvramStatus ParseNvramStatus()
        {
            // The 12 dashes match "NVRAM Status". The greedy `(.*)` takes everything to the end of
            // `ingest`, including any blocks that come after it.
            var match = Regex.Match(ingest, @"(?s)(NVRAM\sStatus)\n-{12}\n(.*)");
            var title = match.Groups[1].Value;
            var items = match.Groups[2].Value;

            var nvramStatus = new NvramStatusParser(title, items).Parse();

            return nvramStatus;
        }

        /// <summary>
        /// The lookahead leaves the next heading out of the body. A new block that can follow CIFS
        /// Shares needs its heading added to this list, or the body will run on into it.
        /// </summary>
        private CifsShares ParseCifsShares()
        {
            // The body extends to the blank line before the next block heading or the end of the
            // section, so share entries separated by blank lines stay together.
            var match = Regex.Match(ingest, @"(?s)(CIFS\sShares)(?:.+?\n)(.+?)(?:\n{2}(?=System\sAvailability\sMetric|Enclosure\sShow|Replication\sStatus|NVRAM\sStatus|Net\sShow\sHardware|Current\sAlerts)|\z)");
            var title = match.Groups[1].Value;
            var items = match.Groups[2].Value;

            var cifsShares = new CifsSharesParser(title, items).Parse();

            return cifsShares;
        }

        private NetShowHardware ParseNetShowHardware()
        {
            // Same heading-skip and first-blank-line shape as Current Alerts.
            var match = Regex.Match(ingest, @"(?s)(Net\sShow\sHardware)(?:.+?\n)(.+?)\n{2}");
            var title = match.Groups[1].Value;
            var items = match.Groups[2].Value;

            var netShowHardware = new NetShowHardwareParser(title, items).Parse();

            return netShowHardware;
        }
    }
}
