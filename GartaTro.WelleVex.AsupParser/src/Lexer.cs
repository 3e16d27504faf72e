/*
 * Splits report text into a header string and a list of sections, each holding a trimmed Id and a
 * trimmed Body. Tokenize matches the header first and then the sections. Either step throws
 * MatchNotFoundException when its pattern finds nothing. Both patterns look only for "\n", so the
 * text is expected to use LF line endings.
 */
using GartaTro.WelleVex.AsupParser.Core;
using GartaTro.WelleVex.AsupParser.Core.Exceptions;
using GartaTro.WelleVex.AsupParser.Interfaces;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace GartaTro.WelleVex.AsupParser
{
    /// <summary>
    /// This is to convert asup to Tokens so we can set the header and sections to be parsed
    /// </summary>
    public class Lexer : ILexer
    {
        private readonly string asup;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="asup"></param>
        public Lexer(string asup)
        {
            this.asup = asup;
        }

        /// <summary>
        /// Tokenize ingest and set into Tokens property
        /// </summary>
        /// <returns></returns>
        public Tokens Tokenize()
        {
            var header = this.TokenizeHeader();
            var sections = this.TokenizeSections();

            return new Tokens
            {
                Header = header,
                Sections = sections
            };
        }

        /// <summary>
        /// match header from asup using regex pattern
        /// </summary>
        /// <returns></returns>
        private string TokenizeHeader()
        {
            // The header is everything up to the first run of two or more newlines, matched
            // lazily; (?s) lets the dot cross single newlines.
            var pattern = "(?s).*?(?=\\n{2,})";
            var header = Regex.Match(asup, pattern);
            if (header.Captures.Count == 0)
            {
                throw new MatchNotFoundException("Asup header is not identified");
            }
            return header.Value;
        }

        /// <summary>
        /// match sections from asup using regex pattern
        /// </summary>
        /// <returns></returns>
        private List<Section> TokenizeSections()
        {
            var sectionsList = new List<Section>();
            // A section starts with a name between two runs of ten equals signs. For example,
            // "==========GENERAL INFO==========\n" gives the Id "GENERAL INFO". The body runs
            // lazily to the next ten equals signs or to the end of the text.
            var pattern = "={10}(.+)={10}\\n([\\s\\S]+?)(?=={10}|\\z)";
            var matches = Regex.Matches(asup, pattern);

            var length = matches.Count;
            if (length == 0)
            {
                throw new MatchNotFoundException("Asup sections are not identified");
            }
            // Walks the matches backwards, so the list holds sections in reverse order of
            // appearance.
            for (int i = length - 1; i >= 0; i--)
            {
                sectionsList.Add(new Section
                {
                    Id = matches[i].Groups[1].Value.Trim(),
                    Body = matches[i].Groups[2].Value.Trim()
                });
            }

            return sectionsList;
        }
    }
}
