/*
 * Shared base of the section parsers: it holds the raw section text and an optional id, and each
 * derived Parse copies both into its result.
 */
namespace GartaTro.WelleVex.AsupParser.Parsers
{
    using GartaTro.WelleVex.AsupParser.Parsers.Interfaces;

    public abstract class ParserBase<T> : IParsable<T>
    {
        /// <summary>
        /// Stays null when a parser uses the one-argument constructor, as HeaderParser does.
        /// </summary>
        private protected readonly string id;
        private protected readonly string ingest;

        /// <summary>
        /// The section id and raw text under the names some parsers read them by.
        /// </summary>
        private protected string Id => id;
        private protected string Ingest => ingest;

        public abstract T Parse();

        protected ParserBase(string ingest)
        {
            this.ingest = ingest;
        }

        protected ParserBase(string id, string ingest)
        {
            this.ingest = ingest;
            this.id = id;
        }
    }
}
