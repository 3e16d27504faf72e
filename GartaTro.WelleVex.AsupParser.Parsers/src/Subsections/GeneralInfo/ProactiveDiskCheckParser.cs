/*
 * Wraps the raw text in a ProactiveDiskCheck with no parsing.
 */
using GartaTro.WelleVex.AsupParser.Core.Subsections.GeneralInfo;

namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.GeneralInfo
{
    public class ProactiveDiskCheckParser : ParserBase<ProactiveDiskCheck>
    {
        public ProactiveDiskCheckParser(string id, string ingest) : base(id, ingest)
        {
        }

        public override ProactiveDiskCheck Parse()
        {
            
            // Message and Body get the same string, so null or empty input gives null or empty
            // values in both.
            return new ProactiveDiskCheck()
            {
                Id = id,
                Body = ingest,
                Message = ingest
        };
        }
    }
}
