/*
 * Contract for rejecting a version string outside the supported releases by throwing.
 */
namespace GartaTro.WelleVex.AsupParser.Interfaces
{
    public interface IVersionValidator
    {
        void ValidateVersion(string version);
    }
}
