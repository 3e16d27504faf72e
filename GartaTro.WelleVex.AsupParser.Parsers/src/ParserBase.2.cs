/*
 * Base for every section parser here: it stores the raw ingest text and an optional section id,
 * and each subclass implements Parse to turn that text into its result type.
 */
using GartaTro.WelleVex.AsupParser.Parsers.Interfaces;

namespace GartaTro.WelleVex.AsupParser.Parsers
{
	public abstract class ParserBase<T> : IParsable<T>
	{
		private protected readonly string id;
		private protected readonly string ingest;

		/// <summary>
		/// Used by parsers that have no id; id stays null.
		/// </summary>
		protected ParserBase(string ingest)
		{
			this.ingest = ingest;
		}

		protected ParserBase(string id, string ingest)
		{
			this.ingest = ingest;
			this.id = id;
		}

		public abstract T Parse();
	}
}
