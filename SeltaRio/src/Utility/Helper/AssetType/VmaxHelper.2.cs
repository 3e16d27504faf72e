/*
 * Singleton helper for VMAXFileTypes that narrows a flag value to one file type.
 */
using SeltaRio.Utility.Enums;

namespace SeltaRio.Utility.Helper.AssetType
{
    public sealed class VmaxHelper : EnumHelper<VmaxHelper, VMAXFileTypes>
    {
        private VmaxHelper() : base("VMAX File Types") { }

        public VMAXFileTypes GetVmaxType(VMAXFileTypes type)
        {
            // A value sharing any bit with VMAX1_2 gives VMAX1_2; any other value gives dcf.
            return (type & VMAXFileTypes.VMAX1_2) == 0 ? VMAXFileTypes.dcf : VMAXFileTypes.VMAX1_2;
        }
    }
}
