/*
 * Wraps a section that needs no parsing, keeping its text unchanged.
 */
namespace GartaTro.WelleVex.AsupParser.Parsers.Subsections.GeneralInfo
{
    using GartaTro.WelleVex.AsupParser.Core.Subsections.GeneralInfo;

    /// <summary>
    /// Parser of sub-section Proactive disk check
    /// </summary>
    public class ProactiveDiskCheckParser : ParserBase<ProactiveDiskCheck>
    {
        /// <inheritdoc />
        public ProactiveDiskCheckParser(string id, string ingest) : base(id, ingest)
        {
        }

        /// <inheritdoc />
        public override ProactiveDiskCheck Parse()
        {
            // The raw text serves as both Body and Message. Nothing is extracted or checked.
            return new ProactiveDiskCheck { Id = this.id, Body = this.ingest, Message = this.ingest };
        }
    }
}
