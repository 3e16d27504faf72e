/*
 * Splits raw input into a header string and a list of sections with two regular expressions.
 * Tokenize runs both over the same stored text, and each throws MatchNotFoundException when its
 * pattern finds nothing.
 */
using GartaTro.WelleVex.AsupParser.Core;
using GartaTro.WelleVex.AsupParser.Interfaces;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using GartaTro.WelleVex.AsupParser.Core.Exceptions;

namespace GartaTro.WelleVex.AsupParser
{
    public class Lexer : ILexer
    {
        private readonly string asup;

        public Lexer(string asup)
        {
            this.asup = asup;
        }

        public Tokens Tokenize()
        {
            var header = TokenizeHeader();
            var sections = TokenizeSections();

            var tokens = new Tokens
            {
                Header = header,
                Sections = sections
            };

            return tokens;
        }

        private string TokenizeHeader()
        {
            // The header is everything before the first blank line, meaning the first run of two
            // or more \n characters; a CRLF blank line is not such a run.
            var headerPattern = @"(?s).*?(?=\n{2,})";
            var headerMatchCollection = Regex.Match(asup, headerPattern);

            if (!headerMatchCollection.Captures.Count.Equals(0))
            {
                return headerMatchCollection.Value;
            }

            throw new MatchNotFoundException("Asup header is not identified");
        }

        private List<Section> TokenizeSections()
        {
            var sections = new List<Section>();

            // A section line is ten '=' signs, an id, ten more '=' signs and a newline, and the
            // body runs lazily to the next ten '=' signs or the end of input. Example: "==========
            // GENERAL INFO ==========" yields the id "GENERAL INFO" after Trim.
            var sectionPattern = @"={10}(.+)={10}\n([\s\S]+?)(?=={10}|\z)";
            var sectionMatchCollection = Regex.Matches(asup, sectionPattern);
            var sectionMatchCount = sectionMatchCollection.Count;
            if (sectionMatchCount.Equals(0))
            {
                throw new MatchNotFoundException("Asup sections are not identified");
            }

            for (int i = 0; i < sectionMatchCount; i++)
            {
                var section = new Section
                {
                    Id = sectionMatchCollection[i].Groups[1].Value.Trim(),
                    Body = sectionMatchCollection[i].Groups[2].Value.Trim()
                };
                sections.Add(section);
            }

            return sections;
        }
    }
}
