/*
 * Ways to gain elevated rights over SSH; saving a Su target also requires an su username.
 */
namespace GartaTro.GenAI.DomainObjects
{
    public enum SshElevationMethod
    {
        None,
        Sudo,
        Su,
        Doas,
        Pkexec
    }
}
