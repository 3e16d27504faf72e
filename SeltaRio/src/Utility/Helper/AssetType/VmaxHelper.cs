/*
 * Singleton enum helper for VMAXFileTypes that also reduces a flag value to one of two file types.
 */
using SeltaRio.Utility.Enums;

namespace SeltaRio.Utility.Helper.AssetType
{
    public sealed class VmaxHelper : EnumHelper<VmaxHelper, VMAXFileTypes>
    {
        private VmaxHelper() : base("VMAX File Types")
        {
        }

        public VMAXFileTypes GetVmaxType(VMAXFileTypes type)
        {
            // Any bit shared with VMAX1_2 selects VMAX1_2; every other value, zero included, maps
            // to dcf.
            return ((type & VMAXFileTypes.VMAX1_2) != 0) ? VMAXFileTypes.VMAX1_2 : VMAXFileTypes.dcf;
        }
    }
}
