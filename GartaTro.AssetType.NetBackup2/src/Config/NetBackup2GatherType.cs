/*
 * Names the single gather type, "config", that the adaptor declares.
 */
namespace GartaTro.AssetType.NetBackup2.Config
{
	public static class NetBackup2GatherType
	{
        public const string Config = "config";

    }
}
