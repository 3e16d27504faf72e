/*
 * Carves the DDBOOST information text into six subsections and gathers the results into one
 * DdboostInformation with the original id and body. Each subsection is located by its own regex,
 * which captures the heading as id and the following block as text, then delegates to a dedicated
 * subsection parser. Each regex takes its first match anywhere in the ingest. Blocks end in
 * different ways: the two option shows stop at the first blank line, and the storage-unit and
 * ifgroup blocks may hold blank lines. The file-replication stats and detailed connections blocks
 * stop at a specific heading that must follow them. A missing heading leaves empty id and text for
 * that subsection's parser.
 */
using System.Text.RegularExpressions;
using GartaTro.WelleVex.AsupParser.Core;
using GartaTro.WelleVex.AsupParser.Core.Sections;
using GartaTro.WelleVex.AsupParser.Core.Subsections;
using GartaTro.WelleVex.AsupParser.Core.Subsections.DdboostInformation;
using GartaTro.WelleVex.AsupParser.Parsers.Subsections;
using GartaTro.WelleVex.AsupParser.Parsers.Subsections.DdboostInformation;
using DdboostStorageUnitShowTypeBoostFsParser = GartaTro.WelleVex.AsupParser.Parsers.Subsections.DdboostInformation.DdboostStorageUnitShowTypeBoostFsParser;

namespace GartaTro.WelleVex.AsupParser.Parsers.Sections
{
    public class DdboostInformationParser : ParserBase<DdboostInformation>
    {
        public DdboostInformationParser(string id, string ingest) : base(id, ingest)
        {
        }

        public override DdboostInformation Parse()
        {
            var ddboostStorageUnitShowTypeBoostFs = ParseDdboostStorageUnitShowTypeBoostFs();
            var ddboostOptionShow = ParseDdboostOptionShow();
            var ddboostFileReplicationOptionShow = ParseDdboostFileReplicationOptionShow();
            var ifgroupShowConfig = ParseIfgroupShowConfig();

            var ddboostFileReplicationShowStats =
                ParseDdboostFileReplicationShowStats();

            var ddboostConnectionsDetailed = ParseDdboostConnectionsDetailed();

            var section = new DdboostInformation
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

            return section;
        }

        private DdboostStorageUnitShowTypeBoostFs ParseDdboostStorageUnitShowTypeBoostFs()
        {
            // (?:.+?\n) needs at least one character before the newline it stops at, so a heading
            // that ends its line also swallows the line below it. The optional inner group lets
            // the body hold one blank line: for "A\n\nB\n\nC" the body is "A\n\nB".
            var fsrMatch = Regex.Match(ingest,
                @"(?s)(DDBOOST Storage-Unit Show Type BoostFS)(?:.+?\n)(.+?(?:\n{0,2}.+?)?)\n{2}");
            var id = fsrMatch.Groups[1].Value;
            var text = fsrMatch.Groups[2].Value;

            var parser = new DdboostStorageUnitShowTypeBoostFsParser(id, text);

            return parser.Parse();
        }

        private DdboostOptionShow ParseDdboostOptionShow()
        {
            var fsrMatch = Regex.Match(ingest,
                @"(?s)(DDBOOST\sOption\sShow)(?:.+?\n)(.+?)\n{2}");
            var id = fsrMatch.Groups[1].Value;
            var text = fsrMatch.Groups[2].Value;

            var parser = new DdboostOptionShowParser(id, text);

            return parser.Parse();
        }

        private DdboostFileReplicationOptionShow ParseDdboostFileReplicationOptionShow()
        {
            var fsrMatch = Regex.Match(ingest,
                @"(?s)(DDBOOST\sFile-Replication\sOption\sShow)(?:.+?\n)(.+?)\n{2}");
            var id = fsrMatch.Groups[1].Value;
            var text = fsrMatch.Groups[2].Value;

            var parser = new DdboostFileReplicationOptionShowParser(id, text);

            return parser.Parse();
        }

        private IfgroupShowConfig ParseIfgroupShowConfig()
        {
            // This body ends at three consecutive newlines rather than two, so single blank lines
            // inside it are kept.
            var fsrMatch = Regex.Match(ingest,
                @"(?s)(Ifgroup\sShow\sConfig).+?\n{1,}(.+?)\n{3}");
            var id = fsrMatch.Groups[1].Value;
            var text = fsrMatch.Groups[2].Value;

            var parser = new IfgroupShowConfigParser(id, text);

            return parser.Parse();
        }
        
        private DdboostFileReplicationShowStats ParseDdboostFileReplicationShowStats()
        {
            // The captured body keeps its two trailing newlines and must be followed directly by
            // the DDBOOST Stats heading. Without that heading the match fails and the parser gets
            // empty strings.
            var m = Regex.Match(ingest,
                @"(?s)(DDBOOST\sFile-Replication\sShow\sStats)(?:.+?\n)(.+?\n{2})DDBOOST\sStats");
            var id = m.Groups[1].Value;
            var text = m.Groups[2].Value;

            var parser = new DdboostFileReplicationShowStatsParser(id, text);

            return parser.Parse();
        }

        private DdboostConnectionsDetailed ParseDdboostConnectionsDetailed()
        {
            // The lazy body stops at the first following newline that is directly followed by the
            // Storage-Unit Show Type BoostFS heading. That heading must therefore come after this
            // block and start a line.
            var m = Regex.Match(ingest,
                @"(?s)(DDBOOST\sConnections\sDetailed)(?:.+?\n)(.+?)\n(?:DDBOOST\sStorage-Unit\sShow\sType\sBoostFS)");
            var id = m.Groups[1].Value;
            var text = m.Groups[2].Value;

            var parser = new DdboostConnectionsDetailedParser(id, text);

            return parser.Parse();
        }
    }
}
