/*
 * Contract for turning raw input into a header and sections, returned as Tokens.
 */
using GartaTro.WelleVex.AsupParser.Core;

namespace GartaTro.WelleVex.AsupParser.Interfaces
{
    public interface ILexer
    {
        Tokens Tokenize();
    }
}
