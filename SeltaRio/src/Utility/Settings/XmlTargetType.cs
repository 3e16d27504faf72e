/*
 * Target types in the settings. None is 0, then Local to Ssh take 1 to 5.
 */
namespace SeltaRio.Utility.Settings
{
    public enum XmlTargetType
    {
        None,
        Local,
        Linux,
        Vcenter,
        Windows,
        Ssh
    }

}
