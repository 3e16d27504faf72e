/*
 * Contract for a parameterless validation step over whatever input the implementer holds.
 */
namespace GartaTro.WelleVex.AsupParser.Interfaces
{
    public interface IValidator
    {
        void Validate();
    }
}
