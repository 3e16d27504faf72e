/*
 * Builds the DetailedFilesystemLayer from its section text. The mtree compression block goes to a
 * subsection parser, and the two container counts are read straight off their "key = value" lines.
 * The counts are stored as strings; a missing key leaves an empty group value.
 */
using System.Text.RegularExpressions;
using GartaTro.WelleVex.AsupParser.Core;
using GartaTro.WelleVex.AsupParser.Core.Sections;
using GartaTro.WelleVex.AsupParser.Core.Subsections.DetailedFilesystemLayer;
using GartaTro.WelleVex.AsupParser.Parsers.Extensions;
using GartaTro.WelleVex.AsupParser.Parsers.Subsections;
using GartaTro.WelleVex.AsupParser.Parsers.Subsections.DetailedFilesystemLayer;

namespace GartaTro.WelleVex.AsupParser.Parsers.Sections
{
    public class DetailedFilesystemLayerParser : ParserBase<DetailedFilesystemLayer>
    {
        public DetailedFilesystemLayerParser(string id, string ingest) : base(id, ingest)
        {
        }

        public override DetailedFilesystemLayer Parse()
        {
            var mtreeShowCompression = ParseMtreeShowCompression();
            var maxContainers = Regex.Match(ingest, @"attrs\.cache_attrs\.max_conts = (.+)").Groups[1];
            var freeContainers = Regex.Match(ingest, @"attrs\.cache_attrs\.free_conts = (.+)").Groups[1];

            var section = new DetailedFilesystemLayer
            {
                Id = id,
                Body = ingest,
                MtreeShowCompression = mtreeShowCompression,
                MaxContainers = maxContainers.Value.Strip(),
                FreeContainers = freeContainers.Value.Strip()
            };

            return section;
        }

        private MtreeShowCompression ParseMtreeShowCompression()
        {
            // There are two alternatives. The first ends the body just before a later Mtree
            // Retention heading; the second, tried only when that fails, takes everything to the
            // end of the input.
            var m = Regex.Match(ingest,
                @"(?s)(Mtree Show Compression)\n-{22}\n(.+?)(?:Mtree Retention)|(?s)(Mtree Show Compression)\n-{22}\n(.+)");

            string id;
            string text;

            // Group 2 always holds at least one character when the first alternative matches. An
            // empty group 2 therefore means the second alternative supplied groups 3 and 4, or
            // nothing matched and all groups are empty.
            if (string.IsNullOrEmpty(m.Groups[2].Value))
            {
                id = m.Groups[3].Value;
                text = m.Groups[4].Value;
            }
            else
            {
                id = m.Groups[1].Value;
                text = m.Groups[2].Value;
            }

            var parser = new MtreeShowCompressionParser(id, text);

            return parser.Parse();
        }
    }
}
