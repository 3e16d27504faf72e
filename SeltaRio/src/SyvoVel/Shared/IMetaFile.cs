/*
 * A single action that opens the web portal, placed behind an interface so callers can substitute
 * it.
 */
namespace SeltaRio.SyvoVel.Shared
{
    public interface IMetaFile
    {
        void LaunchWebPortal();
    }
}
