/*
 * Host and user that the adaptor returns as its asset information.
 */
namespace GartaTro.AssetType.NetBackup2.Config
{
	public class NetBackup2Information
	{
		public string Host { get; set; }
		public string User { get; set; }
	}
}
