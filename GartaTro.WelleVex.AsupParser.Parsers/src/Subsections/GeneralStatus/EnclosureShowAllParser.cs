/*
 * Extracts four enclosure details from one text block: two indented tables, a memory size string
 * and a head-unit model string. Each private method runs its own pattern against the full text. A
 * missing section gives a null table or an empty string instead of an error.
 */
using GartaTro.WelleVex.AsupParser.Core.Subsections.GeneralStatus;
using GartaTro.WelleVex.AsupParser.Parsers.Extensions;
using GartaTro.WelleVex.AsupParser.Parsers.SegmentBuilders;
using System;
using System.Data;
using System.Text.RegularExpressions;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.GeneralStatus
{
    public class EnclosureShowAllParser : ParserBase<EnclosureShowAll>
    {
        public EnclosureShowAllParser(string id, string ingest) : base(id, ingest)
        {
        }

        public override EnclosureShowAll Parse()
        {
            var chassisSubcomponents = ParserChassisSubcomponents();
            var memoryDimmsSize = ParserDimmsSize();
            var headUnitModel = ParseHeadUnitModel();
            var headUnitDisks = ParseHeadUnitDisks();

            return new EnclosureShowAll()
            {
                Id = id,
                Body = ingest,
                ChassisSubcomponents = chassisSubcomponents,
                MemoryDimmsSize = memoryDimmsSize,
                HeadUnitModel = headUnitModel,
                HeadUnitDisks = headUnitDisks
            };
        }

        private DataTable ParserChassisSubcomponents()
        {
            // Body is the text after "Chassis Sub-components:" and its newline, up to but not
            // including the first "Device VPD". If either marker is missing, the body is empty and
            // the table stays null.
            var regex = new Regex(@"(?s)(?:Chassis\sSub-components:\n)(.+?)(?=Device\sVPD)");
            var match = regex.Match(ingest);

            DataTable table = null;
            var body = match.Groups[1].Value;
            if (!String.IsNullOrEmpty(body))
            {
                table = IndentedTableBuilder.Build(body);
            }

            return table;
        }

        private string ParserDimmsSize()
        {
            // Captures the rest of the line after "Memory Size: ". If there is no match, this is
            // the empty string and not null.
            var regex = new Regex(@"(?:Memory\sSize:\s(.+))");
            var match = regex.Match(ingest);

            return match.Groups[1].Value;
        }

        private string ParseHeadUnitModel()
        {
            // The \s* lets "Model" sit on the line after "Head Unit:". The value stops at CR or LF
            // and is trimmed, so "Model  X10 \r" gives "X10".
            var regex = new Regex(@"Head Unit:\s*Model\s+([^\r\n]+)", RegexOptions.None, TimeSpan.FromMilliseconds(5000));
            var match = regex.Match(ingest);

            return match.Groups[1].Value.Trim();
        }

        private DataTable ParseHeadUnitDisks()
        {
            // Works the same way as the chassis table, but uses "Head Unit Disks:" and stops
            // before "CPUs:".
            var regex = new Regex(@"(?s)(?:Head\sUnit\sDisks:\n)(.+?)(?=CPUs:)", RegexOptions.None, TimeSpan.FromMilliseconds(5000));
            var match = regex.Match(ingest);

            DataTable table = null;
            var body = match.Groups[1].Value;
            if (!String.IsNullOrEmpty(body))
            {
                table = IndentedTableBuilder.Build(body);
            }

            return table;
        }
    }
}
