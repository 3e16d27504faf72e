/*
 * Reads the filesystem layer section. The Mtree compression subsection goes to its own parser, and
 * the max and free container counts are taken from their "attrs.cache_attrs" lines and passed
 * through Strip.
 */
using GartaTro.WelleVex.AsupParser.Core.Sections;
using GartaTro.WelleVex.AsupParser.Core.Subsections.DetailedFilesystemLayer;
using GartaTro.WelleVex.AsupParser.Parsers.Extensions;
using GartaTro.WelleVex.AsupParser.Parsers.Subsections.DetailedFilesystemLayer;
using System.Text.RegularExpressions;

namespace GartaTro.WelleVex.AsupParser.Parsers.Sections
{
    public class DetailedFilesystemLayerParser :
        ParserBase<DetailedFilesystemLayer>
    {
        public DetailedFilesystemLayerParser(string id, string ingest) :
            base(id, ingest) { }

        public override DetailedFilesystemLayer Parse()
        {
            var mtreeShowCompression = ParseMtreeShowCompression();

            // Without RegexOptions, (.+) stops at the line end, so each value is the rest of its
            // line. A missing line gives an empty value.
            var maxContainers = Regex.Match(ingest, @"attrs\.cache_attrs\.max_conts = (.+)").Groups[1];
            var freeContainers = Regex.Match(ingest, @"attrs\.cache_attrs\.free_conts = (.+)").Groups[1];

            return new DetailedFilesystemLayer
            {
                Id = id,
                Body = ingest,
                MtreeShowCompression = mtreeShowCompression,
                MaxContainers = maxContainers.Value.Strip(),
                FreeContainers = freeContainers.Value.Strip()
            };
        }

        private MtreeShowCompression ParseMtreeShowCompression()
        {
            // The 22 dashes match "Mtree Show Compression". The first alternative ends the body
            // just before "Mtree Retention". When that heading does not follow, the second
            // alternative takes everything to the end of the ingest.
            const string bodyPattern =
                @"(?s)(Mtree Show Compression)\n-{22}\n(.+?)(?:Mtree Retention)" +
                "|" +
                @"(?s)(Mtree Show Compression)\n-{22}\n(.+)";
            var bodyMatch = Regex.Match(ingest, bodyPattern);

            string id;
            string body;
            // Group 2 always holds at least one character when the first alternative matched. An
            // empty group 2 therefore means the second alternative (groups 3 and 4) was used, or
            // nothing matched and all groups are empty.
            if (string.IsNullOrEmpty(bodyMatch.Groups[2].Value))
            {
                id = bodyMatch.Groups[3].Value;
                body = bodyMatch.Groups[4].Value;
            }
            else
            {
                id = bodyMatch.Groups[1].Value;
                body = bodyMatch.Groups[2].Value;
            }

            return new MtreeShowCompressionParser(id, body).Parse();
        }
    }
}
