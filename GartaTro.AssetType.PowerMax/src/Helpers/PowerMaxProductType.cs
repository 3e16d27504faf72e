/*
 * Product families of a system DB file and of its arrays. None: the file names no product type;
 * Unknown: it names one not listed here.
 */
namespace GartaTro.AssetType.PowerMax.Helpers
{
    public enum PowerMaxProductType
    {
        None,
        Unknown,
        VMAX_1_2,
        VMax3000Type,
        VMax3Type,
        PowerMaxOs_5978_479
    }
}
