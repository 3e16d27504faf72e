/*
 * Settings section node names, Target and Session. None is 0.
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
