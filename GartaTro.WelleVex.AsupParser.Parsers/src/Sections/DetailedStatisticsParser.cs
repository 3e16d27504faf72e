/*
 * Breaks the detailed-statistics section into eight blocks, each found by its heading and dashed
 * underline, and gathers their sub-parser results into one DetailedStatistics record. Parse calls
 * one helper per block. Each helper runs its own regex over the whole section text in ingest and
 * cuts out the heading as title and the block body as data. It then hands both to the matching
 * sub-parser. The helpers only read the shared text, so their order does not matter. A missing
 * heading leaves both groups empty, and the sub-parser receives empty strings rather than an
 * exception.
 */
using System.Text.RegularExpressions;
using GartaTro.WelleVex.AsupParser.Core;
using GartaTro.WelleVex.AsupParser.Core.Sections;
using GartaTro.WelleVex.AsupParser.Core.Subsections.DetailedStatistics;
using GartaTro.WelleVex.AsupParser.Parsers.Subsections.DetailedStatistics;

namespace GartaTro.WelleVex.AsupParser.Parsers.Sections
{
    public class DetailedStatisticsParser : ParserBase<DetailedStatistics>
    {
        public DetailedStatisticsParser(string id, string ingest) : base(id, ingest)
        {
        }

        /// <summary>
        /// The raw section text is kept as Body beside the parsed blocks, so the record still
        /// carries any input that no sub-parser captured.
        /// </summary>
        public override DetailedStatistics Parse()
        {
            var fileDistribution = ParseFileDistribution();
            var filesystemCleaningConfiguration = ParseFilesystemCleaningConfiguration();
            var scsitargetPortShowDetailedAll = ParseScsitargetPortShowDetailedAll();
            var scsitargetPortShowDetailedStats = ParseScsitargetPortShowDetailedStats();
            var scsitargetGroupShowList = ParseScsitargetGroupShowList();
            var vtlPoolSummary = ParseVtlPoolSummary();
            var vtlConfiguration = ParseVtlConfiguration();
            var vtlGroupsConfiguration = ParseVtlGroupsConfiguration();

            return new DetailedStatistics
            {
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
            // The underline must be exactly 17 dashes, the length of the heading. The body is
            // taken lazily up to the first run of three newlines, so single blank lines inside the
            // block stay in data.
            var m = Regex.Match(ingest, @"(?ms)(File Distribution)\n-{17}\n(.*?)\n{3}");
            var title = m.Groups[1].Value;
            var data = m.Groups[2].Value;

            return new FileDistributionParser(title, data).Parse();
        }

        private FilesystemCleaningConfiguration ParseFilesystemCleaningConfiguration()
        {
            // No underline length is fixed here. The skip group needs at least one character, so
            // it eats the heading's line break and then runs to the next newline, which skips the
            // dashes line. Data keeps its closing blank line.
            var m = Regex.Match(ingest, @"(?s)(Filesystem\sCleaning\sConfiguration)(?:.+?\n)(.+?\n\n)");
            var title = m.Groups[1].Value;
            var data = m.Groups[2].Value;

            return new FilesystemCleaningConfigurationParser(title, data).Parse();
        }

        private ScsitargetPortShowDetailedAll ParseScsitargetPortShowDetailedAll()
        {
            // The greedy body runs to the last occurrence of the Transport Options heading in the
            // section, not the first, and that heading itself stays out of data.
            var m = Regex.Match(ingest, @"(?s)(SCSITARGET Port Show Detailed All)\n-{33}\n(.*)(?:SCSITARGET Transport Options)");
            var title = m.Groups[1].Value;
            var data = m.Groups[2].Value;

            return new ScsitargetPortShowDetailedAllParser(title, data).Parse();
        }

        private ScsitargetPortShowDetailedStats ParseScsitargetPortShowDetailedStats()
        {
            // This body ends at the first blank line, and the two closing newlines are inside
            // data.
            var m = Regex.Match(ingest, @"(?s)(SCSITARGET Port Show Detailed-stats)\n-{35}\n(.*?\n{2})");
            var title = m.Groups[1].Value;
            var data = m.Groups[2].Value;

            return new ScsitargetPortShowDetailedStatsParser(title, data).Parse();
        }

        private ScsitargetGroupShowList ParseScsitargetGroupShowList()
        {
            var m = Regex.Match(ingest, @"(?s)(SCSITARGET Group Show List)\n-{26}\n(.*?\n{2})");
            var title = m.Groups[1].Value;
            var data = m.Groups[2].Value;

            return new ScsitargetGroupShowListParser(title, data).Parse();
        }

        private VtlPoolSummary ParseVtlPoolSummary()
        {
            // The first line after the 16-dash underline is skipped and is not part of data. Data
            // then stops before the first blank line.
            var m = Regex.Match(ingest, @"(?ms)(VTL Pool Summary)\n-{16}\n(?:.+?)\n(.*?)\n{2}");
            var title = m.Groups[1].Value;
            var data = m.Groups[2].Value;

            return new VtlPoolSummaryParser(title, data).Parse();
        }

        private VtlConfiguration ParseVtlConfiguration()
        {
            var m = Regex.Match(ingest, @"(?ms)(VTL Configuration)\n-{17}\n(.*?)\n{3}");
            var title = m.Groups[1].Value;
            var data = m.Groups[2].Value;

            return new VtlConfigurationParser(title, data).Parse();
        }

        private VtlGroupsConfiguration ParseVtlGroupsConfiguration()
        {
            // The body needs at least one character and ends before the first blank line, so an
            // empty block makes the lazy group reach past it.
            var m = Regex.Match(ingest, @"(?ms)(VTL Groups Configuration)\n-{24}\n(.+?)\n{2}");
            var title = m.Groups[1].Value;
            var data = m.Groups[2].Value;

            return new VtlGroupsConfigurationParser(title, data).Parse();
        }
    }
}
