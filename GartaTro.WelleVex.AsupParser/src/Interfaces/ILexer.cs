/*
 * Contract for splitting report text into a header and sections.
 */
using GartaTro.WelleVex.AsupParser.Core;

namespace GartaTro.WelleVex.AsupParser.Interfaces
{
    public interface ILexer
    {
        Tokens Tokenize();
    }
}
