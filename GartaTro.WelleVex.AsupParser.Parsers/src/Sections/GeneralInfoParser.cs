/*
 * Builds the GeneralInfo record from three readings of the same section text: key=value
 * properties, a one-line file system note and the proactive disk check block.
 */
using System.Text.RegularExpressions;
using GartaTro.WelleVex.AsupParser.Core;
using GartaTro.WelleVex.AsupParser.Core.Sections;
using GartaTro.WelleVex.AsupParser.Core.Subsections.GeneralInfo;
using GartaTro.WelleVex.AsupParser.Parsers.Subsections.GeneralInfo;
using GartaTro.WelleVex.AsupParser.Parsers.SegmentBuilders;

namespace GartaTro.WelleVex.AsupParser.Parsers.Sections
{
    public class GeneralInfoParser : ParserBase<GeneralInfo>
    {
        public GeneralInfoParser(string id, string ingest) : base(id, ingest)
        {
        }

        public override GeneralInfo Parse()
        {
            // With this pattern, a line such as a=b=c splits at its first equals sign into key a
            // and value b=c, because the key group is lazy.
            var properties = KeyValueBuilder.Build(ingest, @"(.+?)=(.*)");
            var fileSystemNote = ParseFileSystemNote();
            var proactiveDiskCheck = ParseProactiveDiskCheck();

            return new GeneralInfo
            {
                Id = id,
                Body = ingest,
                Properties = properties,
                FileSystemNote = fileSystemNote,
                ProactiveDiskCheck = proactiveDiskCheck
            };
        }

        private string ParseFileSystemNote()
        {
            // Returns the rest of the line from the first File, or from the first asterisk
            // followed by text, whichever comes first. Returns an empty string when neither
            // occurs.
            var m = Regex.Match(ingest, @"File.+|\*.+");
            return m.Value;
        }

        private ProactiveDiskCheck ParseProactiveDiskCheck()
        {
            // Without singleline mode, data is only the single line right after the 20-dash
            // underline.
            var m = Regex.Match(ingest, @"(Proactive.+)\n-{20}\n(.*)");
            var title = m.Groups[1].Value;
            var data = m.Groups[2].Value;

            return new ProactiveDiskCheckParser(title, data).Parse();
        }
    }
}
