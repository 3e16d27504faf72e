/*
 * Holds the string constant naming the config gather type.
 */
namespace GartaTro.AssetType.Ssh.Models
{
    public static class SshGatherType
    {
        public const string Config = "config";
    }
}
