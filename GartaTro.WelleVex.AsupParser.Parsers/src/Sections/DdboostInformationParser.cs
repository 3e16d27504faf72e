/*
 * Cuts the DD Boost section into six subsections and passes each to its own parser. Headings allow
 * any whitespace between words, except the storage-unit heading, which needs single spaces. Bodies
 * end in different ways: most at the first blank line, the ifgroup config at two blank lines, and
 * two at the start of a named heading that follows. Those two come back empty when that heading is
 * missing. Every search covers the whole ingest, so the call order in Parse is free.
 */
using GartaTro.WelleVex.AsupParser.Core.Sections;
using GartaTro.WelleVex.AsupParser.Core.Subsections.DdboostInformation;
using GartaTro.WelleVex.AsupParser.Parsers.Subsections.DdboostInformation;
using System.Text.RegularExpressions;

namespace GartaTro.WelleVex.AsupParser.Parsers.Sections
{
    public class DdboostInformationParser :
        ParserBase<DdboostInformation>
    {
        public DdboostInformationParser(string id, string ingest)
            : base(id, ingest) { }

        public override DdboostInformation Parse()
        {
            var ddboostStorageUnitShowTypeBoostFs = ParseDdboostStorageUnitShowTypeBoostFs();
            var ddboostOptionShow = ParseDdboostOptionShow();
            var ddboostFileReplicationOptionShow = ParseDdboostFileReplicationOptionShow();
            var ifgroupShowConfig = ParseIfgroupShowConfig();
            var ddboostFileReplicationShowStats = ParseDdboostFileReplicationShowStats();
            var ddboostConnectionsDetailed = ParseDdboostConnectionsDetailed();

            return new DdboostInformation
            {
                Id = id,
                Body = ingest,
                DdboostStorageUnitShowTypeBoostFs = ddboostStorageUnitShowTypeBoostFs,
                DdboostOptionShow = ddboostOptionShow,
                DdboostFileReplicationOptionShow = ddboostFileReplicationOptionShow,
                IfgroupShowConfig = ifgroupShowConfig,
                DdboostFileReplicationShowStats = ddboostFileReplicationShowStats,
                DdboostConnectionsDetailed = ddboostConnectionsDetailed
            };
        }


        private DdboostStorageUnitShowTypeBoostFs ParseDdboostStorageUnitShowTypeBoostFs()
        {
            // This heading text is also the end marker for the connections body, so the
            // storage-unit section is expected to come after the connections section.
            var bodyPattern = @"(?s)(DDBOOST Storage-Unit Show Type BoostFS)(?:.+?\n)(.+?(?:\n{0,2}.+?)?)\n{2}";
            var bodyMatch = Regex.Match(ingest, bodyPattern);
            var id = bodyMatch.Groups[1].Value;
            var body = bodyMatch.Groups[2].Value;
            return new DdboostStorageUnitShowTypeBoostFsParser(id, body).Parse();
        }

        private DdboostOptionShow ParseDdboostOptionShow()
        {
            var bodyPattern = @"(?s)(DDBOOST\sOption\sShow)(?:.+?\n)(.+?)\n{2}";
            var bodyMatch = Regex.Match(ingest, bodyPattern);
            var id = bodyMatch.Groups[1].Value;
            var body = bodyMatch.Groups[2].Value;
            return new DdboostOptionShowParser(id, body).Parse();
        }

        private DdboostFileReplicationOptionShow ParseDdboostFileReplicationOptionShow()
        {
            var bodyPattern = @"(?s)(DDBOOST\sFile-Replication\sOption\sShow)(?:.+?\n)(.+?)\n{2}";
            var bodyMatch = Regex.Match(ingest, bodyPattern);
            var id = bodyMatch.Groups[1].Value;
            var body = bodyMatch.Groups[2].Value;
            return new DdboostFileReplicationOptionShowParser(id, body).Parse();
        }

        private IfgroupShowConfig ParseIfgroupShowConfig()
        {
            // The skip runs at least one character past the heading, up to the next run of
            // newlines, and takes any blank lines with it. The body then runs to the first pair of
            // blank lines.
            var bodyPattern = @"(?s)(Ifgroup\sShow\sConfig).+?\n{1,}(.+?)\n{3}";
            var bodyMatch = Regex.Match(ingest, bodyPattern);
            var id = bodyMatch.Groups[1].Value;
            var body = bodyMatch.Groups[2].Value;
            return new IfgroupShowConfigParser(id, body).Parse();
        }

        private DdboostFileReplicationShowStats ParseDdboostFileReplicationShowStats()
        {
            // The body keeps its trailing blank line and must be followed directly by a "DDBOOST
            // Stats" heading. Without that heading, the id and body are empty.
            var bodyPattern = @"(?s)(DDBOOST\sFile-Replication\sShow\sStats)(?:.+?\n)(.+?\n{2})DDBOOST\sStats";
            var bodyMatch = Regex.Match(ingest, bodyPattern);
            var id = bodyMatch.Groups[1].Value;
            var body = bodyMatch.Groups[2].Value;
            return new DdboostFileReplicationShowStatsParser(id, body).Parse();
        }

        private DdboostConnectionsDetailed ParseDdboostConnectionsDetailed()
        {
            // The lazy body stops at the newline before the nearest "DDBOOST Storage-Unit Show
            // Type BoostFS" heading, so it depends on that section coming later in the text.
            var bodyPattern =
                @"(?s)(DDBOOST\sConnections\sDetailed)(?:.+?\n)(.+?)\n" +
                @"(?:DDBOOST\sStorage-Unit\sShow\sType\sBoostFS)";
            var bodyMatch = Regex.Match(ingest, bodyPattern);
            var id = bodyMatch.Groups[1].Value;
            var body = bodyMatch.Groups[2].Value;
            return new DdboostConnectionsDetailedParser(id, body).Parse();
        }
    }
}
