/*
 * VMAX file kinds. dcf and VMAX3 share the value 4, and VMAX1_2 is 3.
 */
namespace SeltaRio.Utility.Helper.AssetType {
    public enum VMAXFileTypes {
        None,
        ttp,
        btp,
        dcf = 4,
        VMAX1_2 = 3,
        VMAX3 = dcf
    }
}
