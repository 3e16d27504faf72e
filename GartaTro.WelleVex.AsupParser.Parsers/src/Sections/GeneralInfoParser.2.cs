using System.Text.RegularExpressions;

using GartaTro.WelleVex.AsupParser.Core;
using GartaTro.WelleVex.AsupParser.Core.Sections;
using GartaTro.WelleVex.AsupParser.Core.Subsections.GeneralInfo;
using GartaTro.WelleVex.AsupParser.Parsers.Subsections.GeneralInfo;
using GartaTro.WelleVex.AsupParser.Parsers.SegmentBuilders;

namespace GartaTro.WelleVex.AsupParser.Parsers.Sections
{
    /// <summary>
    /// Parser that understands the flesh and bones
    /// of a `GeneralInfo` section from an ASUP file
    /// </summary>
    public class GeneralInfoParser : ParserBase<GeneralInfo>
    {
        /// <summary>
        /// Constructs an instance for an ASUP  `GeneralInfo` section
        /// </summary>
        /// <param name="id">Section ID</param>
        /// <param name="ingest">Section of string to parse</param>
        public GeneralInfoParser(string id, string ingest) : base(id, ingest)
        {
        }

        /// <summary>
        ///  Retrieves a provider `GeneralInfo` model
        ///  that's been filled with settings and values
        ///  from the ASUP contents.
        /// </summary>
        /// <returns>`GeneralInfo`</returns>
        public override GeneralInfo Parse()
        {
            // Every "key=value" line in the whole ingest becomes a property, splitting at the
            // first "=", so values may contain further "=" characters.
            var properties = KeyValueBuilder.Build(ingest, @"(.+?)=(.*)");
            var fileSystemNote = ParseFileSystemNote();
            var proactiveDiskCheck = ParseProactiveDiskCheck();

            return new GeneralInfo {
                Id = id,
                Body = ingest,
                Properties = properties,
                FileSystemNote = fileSystemNote,
                ProactiveDiskCheck = proactiveDiskCheck
            };
        }

        private string ParseFileSystemNote()
        {
            // Takes the first line that contains "File" or starts with "*" anywhere in the ingest;
            // "." does not cross newlines here, so only that one line is returned.
            var match = Regex.Match(ingest, @"File.+|\*.+");
            var note = match.Value;

            return note;
        }

        private ProactiveDiskCheck ParseProactiveDiskCheck()
        {
            // Without singleline mode the body is just the single line after the 20-dash
            // underline; "Proactive.+" captures the whole title line.
            var match = Regex.Match(ingest, @"(Proactive.+)\n-{20}\n(.*)");
            var title = match.Groups[1].Value;
            var items = match.Groups[2].Value;

            var proactiveDiskCheck = new ProactiveDiskCheckParser(title, items).Parse();

            return proactiveDiskCheck;
        }
    }
}
