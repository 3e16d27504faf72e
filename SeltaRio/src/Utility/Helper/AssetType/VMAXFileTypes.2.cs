namespace SeltaRio.Utility.Helper.AssetType
{
    /// <summary>
    /// Contains all allowed file types for VMAX collection for the UI.
    /// </summary>
    public enum VMAXFileTypes
    {
        /// <summary>
        /// Members are single bits: ttp is 1, btp is 2 and dcf is 4. VMAX1_2 combines them as 3;
        /// VMAX3 equals dcf.
        /// </summary>
        None,
        ttp, // TTP
        btp, // BTP
        dcf = 4, // DCF (VMAX3)
        VMAX1_2 = ttp | btp,
        VMAX3 = dcf
    }
}
