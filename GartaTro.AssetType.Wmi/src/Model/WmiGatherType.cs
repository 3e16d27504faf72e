/*
 * String constants naming kinds of WMI gathering; config is the only one defined.
 */
namespace GartaTro.AssetType.Wmi.DataModel
{
    public static class WmiGatherType
    {
        public const string Config = "config";
    }
}
