
/*
 * A single check that reports, as a boolean, whether targets exist.
 */
namespace GartaTro.SyvoVel.Controllers
{
    public interface ISettingsController
    {
        bool HasTargets();

    }
}
