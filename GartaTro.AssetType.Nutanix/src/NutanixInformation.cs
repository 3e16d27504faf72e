/*
 * Plain data holder pairing a host string with a user string.
 */
namespace GartaTro.AssetType.Nutanix
{
    public class NutanixInformation
    {
        public string Host { get; set; }
        public string User { get; set; }
    }
}
