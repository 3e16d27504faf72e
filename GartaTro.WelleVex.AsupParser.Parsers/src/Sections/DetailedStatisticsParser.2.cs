/*
 * Parses the detailed-statistics section of an ASUP report into a `DetailedStatistics` model with
 * eight sub-blocks. Each private helper searches the whole inherited `ingest` string for one block
 * heading. It cuts out the heading and the text that follows, then passes both to a matching
 * sub-parser. The helpers only read `ingest` and share no other state, so they can be called in
 * any order. `Parse` runs them all and puts their results next to the section id and raw text.
 */
using System.Text.RegularExpressions;

using GartaTro.WelleVex.AsupParser.Core;
using GartaTro.WelleVex.AsupParser.Core.Sections;
using GartaTro.WelleVex.AsupParser.Core.Subsections.DetailedStatistics;
using GartaTro.WelleVex.AsupParser.Parsers.Subsections.DetailedStatistics;

namespace GartaTro.WelleVex.AsupParser.Parsers.Sections
{
    /// <summary>
    /// Parser that understands the flesh and bones
    /// of a `DetailedStatistics` section from an ASUP file
    /// </summary>
    public class DetailedStatisticsParser : ParserBase<DetailedStatistics>
    {
        /// <summary>
        /// Constructs an instance for an ASUP  `DetailedStatistics` section
        /// </summary>
        /// <param name="id">Section ID</param>
        /// <param name="ingest">Section of string to parse</param>
        public DetailedStatisticsParser(string id, string ingest) : base(id, ingest)
        {
        }

        /// <summary>
        ///  Retrieves a provider `DetailedStatistics` model
        ///  that's been filled with settings and values
        ///  from the ASUP contents.
        /// </summary>
        /// <returns>`DetailedStatistics`</returns>
        public override DetailedStatistics Parse()
        {
            // Each helper searches `ingest` from the start and uses the leftmost match. A block
            // that appears twice therefore only yields its first occurrence, except in the greedy
            // SCSITARGET all-ports pattern.
            var fileDistribution = ParseFileDistribution();
            var filesystemCleaningConfiguration = ParseFilesystemCleaningConfiguration();
            var scsitargetPortShowDetailedAll = ParseScsitargetPortShowDetailedAll();
            var scsitargetPortShowDetailedStats = ParseScsitargetPortShowDetailedStats();
            var scsitargetGroupShowList = ParseScsitargetGroupShowList();
            var vtlPoolSummary = ParseVtlPoolSummary();
            var vtlConfiguration = ParseVtlConfiguration();
            var vtlGroupsConfiguration = ParseVtlGroupsConfiguration();

            // `Body` keeps the whole unparsed section text next to the parsed parts, so nothing is
            // lost if a block pattern misses.
            return new DetailedStatistics {
                Id = id,
                Body = ingest,
                FileDistribution = fileDistribution,
                FilesystemCleaningConfiguration = filesystemCleaningConfiguration,
                ScsitargetPortShowDetailedAll = scsitargetPortShowDetailedAll,
                ScsitargetPortShowDetailedStats = scsitargetPortShowDetailedStats,
                ScsitargetGroupShowList = scsitargetGroupShowList,
                VtlPoolSummary = vtlPoolSummary,
                VtlConfiguration = vtlConfiguration,
                VtlGroupsConfiguration = vtlGroupsConfiguration
            };
        }

        private FileDistribution ParseFileDistribution()
        {
            // The 17 dashes are exactly the length of the heading "File Distribution" (4 + 1 +
            // 12). The lazy body stops at the first run of three newlines (two blank lines), so
            // single blank lines inside the block stay in it. If the heading is absent, both
            // groups come back as empty strings, and those are still passed to the sub-parser.
            var match = Regex.Match(ingest, @"(?ms)(File Distribution)\n-{17}\n(.*?)\n{3}");
            var title = match.Groups[1].Value;
            var items = match.Groups[2].Value;

            var fileDistribution = new FileDistributionParser(title, items).Parse();

            return fileDistribution;
        }

        private FilesystemCleaningConfiguration ParseFilesystemCleaningConfiguration()
        {
            // Unlike the underline-based patterns, this one skips at least one character and then
            // everything through the next newline. When the heading ends its line, that drops the
            // line break and the whole next line. The body group keeps its own trailing blank line
            // (`\n\n`) instead of excluding it.
            var match = Regex.Match(ingest, @"(?s)(Filesystem\sCleaning\sConfiguration)(?:.+?\n)(.+?\n\n)");
            var title = match.Groups[1].Value;
            var items = match.Groups[2].Value;

            var filesystemCleaningConfiguration = new FilesystemCleaningConfigurationParser(title, items).Parse();

            return filesystemCleaningConfiguration;
        }

        private ScsitargetPortShowDetailedAll ParseScsitargetPortShowDetailedAll()
        {
            // The 33 dashes match "SCSITARGET Port Show Detailed All". `(.*)` is greedy, so the
            // body runs to the last "SCSITARGET Transport Options" in the section and includes the
            // line breaks before it. With no such heading the whole match fails.
            var match = Regex.Match(ingest, @"(?s)(SCSITARGET Port Show Detailed All)\n-{33}\n(.*)(?:SCSITARGET Transport Options)");
            var title = match.Groups[1].Value;
            var items = match.Groups[2].Value;

            var scsitargetPortShowDetailedAll = new ScsitargetPortShowDetailedAllParser(title, items).Parse();

            return scsitargetPortShowDetailedAll;
        }

        private ScsitargetPortShowDetailedStats ParseScsitargetPortShowDetailedStats()
        {
            // The 35 dashes match "SCSITARGET Port Show Detailed-stats" (10 + 1 + 4 + 1 + 4 + 1 +
            // 14). The body ends at the first blank line, and both of its newlines stay inside the
            // group.
            var match = Regex.Match(ingest, @"(?s)(SCSITARGET Port Show Detailed-stats)\n-{35}\n(.*?\n{2})");
            var title = match.Groups[1].Value;
            var items = match.Groups[2].Value;

            var scsitargetPortShowDetailedStats = new ScsitargetPortShowDetailedStatsParser(title, items).Parse();

            return scsitargetPortShowDetailedStats;
        }

        private ScsitargetGroupShowList ParseScsitargetGroupShowList()
        {
            // Same shape as the detailed-stats pattern; the 26 dashes match "SCSITARGET Group Show
            // List".
            var match = Regex.Match(ingest, @"(?s)(SCSITARGET Group Show List)\n-{26}\n(.*?\n{2})");
            var title = match.Groups[1].Value;
            var items = match.Groups[2].Value;

            var scsitargetGroupShowList = new ScsitargetGroupShowListParser(title, items).Parse();

            return scsitargetGroupShowList;
        }

        private VtlPoolSummary ParseVtlPoolSummary()
        {
            // After the 16-dash underline, one more line is skipped before the body starts, for
            // example a column header. The body is the text up to the first blank line, without
            // the newlines.
            var match = Regex.Match(ingest, @"(?ms)(VTL Pool Summary)\n-{16}\n(?:.+?)\n(.*?)\n{2}");
            var title = match.Groups[1].Value;
            var items = match.Groups[2].Value;

            var vtlPoolSummary = new VtlPoolSummaryParser(title, items).Parse();

            return vtlPoolSummary;
        }

        private VtlConfiguration ParseVtlConfiguration()
        {
            // The 17 dashes match "VTL Configuration". As with File Distribution, the body runs to
            // the first two consecutive blank lines.
            var match = Regex.Match(ingest, @"(?ms)(VTL Configuration)\n-{17}\n(.*?)\n{3}");
            var title = match.Groups[1].Value;
            var items = match.Groups[2].Value;

            var vtlConfiguration = new VtlConfigurationParser(title, items).Parse();

            return vtlConfiguration;
        }

        private VtlGroupsConfiguration ParseVtlGroupsConfiguration()
        {
            // The 24 dashes match "VTL Groups Configuration". `.+?` needs at least one character,
            // so a block whose first body line is blank pulls the following text in until a later
            // blank line.
            var match = Regex.Match(ingest, @"(?ms)(VTL Groups Configuration)\n-{24}\n(.+?)\n{2}");
            var title = match.Groups[1].Value;
            var items = match.Groups[2].Value;

            var vtlGroupsConfiguration = new VtlGroupsConfigurationParser(title, items).Parse();

            return vtlGroupsConfiguration;
        }
    }
}
