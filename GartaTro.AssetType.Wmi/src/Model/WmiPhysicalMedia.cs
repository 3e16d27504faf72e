/*
 * One physical media entry, pairing a device tag with its serial number.
 */
namespace GartaTro.AssetType.Wmi.DataModel
{
    public class WmiPhysicalMedia
    {
        public string SerialNumber { get; set; }
        public string Tag { get; set; }
    }
}
