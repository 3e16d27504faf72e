/*
 * Holds the outcome of one parse: the Asup model, a success flag and the wrapping failure
 * exception. The three are set independently, with nothing here keeping them in step.
 */
using GartaTro.WelleVex.AsupParser.Core.Exceptions;

namespace GartaTro.WelleVex.AsupParser.Core
{
    public class ParserResult
    {
        public Asup Asup { get; set; }
        public bool IsParsed { get; set; }
        public ParserFailedException ParserFailedException { get; set; }
    }
}
