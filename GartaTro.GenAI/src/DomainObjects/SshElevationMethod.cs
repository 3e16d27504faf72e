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
        Pkexec,
        // Members used by SeltaRio's SSH login and SyvoVel screens (appended, so the stored values of
        // the members above stay the same).
        Default,
        NonePrivileged,
        SuLogin
    }
}
