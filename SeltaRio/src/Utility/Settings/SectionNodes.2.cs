/*
 * Lists the settings section nodes Target and Session after a None default.
 */
namespace SeltaRio.Utility.Settings
{
    public enum SectionNodes
    {
        None,
        Target,
        Session
    }
}
