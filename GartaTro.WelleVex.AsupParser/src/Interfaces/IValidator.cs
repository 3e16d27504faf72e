using GartaTro.WelleVex.AsupParser.Core.Exceptions;

namespace GartaTro.WelleVex.AsupParser.Interfaces
{
    /// <summary>
    /// Validator interface
    /// </summary>
    public interface IValidator
    {
        /// <exception cref="InvalidAsupException"></exception>
        void Validate();
    }
}
