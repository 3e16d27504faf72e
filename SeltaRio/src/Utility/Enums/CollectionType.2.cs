/*
 * Gives each collection type a fixed integer. Explicit values restart the count after each
 * negative alias, and 26, 30, 32, 40 and 41 are left unused.
 */
namespace SeltaRio.Utility.Enums
{
    /// <summary>
    /// Each of these corresponds to a specific registered asset type producing a plog.
    /// </summary>
    public enum CollectionType
    {
        None,
        SyvoVel,
        VMAX_1_2,
        ClariionVNX,
        XtremIO,
        Unity,
        Avamar,
        Networker,
        WelleVex,
        Netbackup,
        Dossier,
        Squeeze,
        Unknown,
        Commvault,
        NetApp,
        /// <summary>
        /// Negating NetApp gives -14, which no positive member can share.
        /// </summary>
        NetAppNew = -NetApp,
        /// <summary>
        /// Without 15 here, TSM would continue from -14 and become -13.
        /// </summary>
        TSM = 15,
        Isilon,
        Veeam,
        VMAX_3,
        ThreePAR,
        ThreePar = -ThreePAR,
        Pure = 20,
        PureNew = -Pure,
        Hitachi = 21,
        IBMStorwize,
        Storwize = -IBMStorwize,
        /// <summary>
        /// Restarts the count after Storwize's -22; otherwise this member would be -21.
        /// </summary>
        VMAXPowerMax = 23,
        SqlServer,
        Oracle,
        PowerStore = 27,
        Cohesity,
        Rubrik,
        Kubernetes = 31,
        Azure = 33,
        Nutanix,
        AWS,
        PowerProtect,
        Compellent,
        Networker_3,
        NetBackup_2 = 39,
        Discovery = 42,
        PMAX_4,
        SANHealth = 101
    }
}
