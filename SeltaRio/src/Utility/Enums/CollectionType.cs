/*
 * Numeric identifier for each collector type. Explicit values keep the numbers fixed when members
 * are added. Values 26, 30, 32, 40, 41 and 46 to 100 have no name, so casting one of them to
 * CollectionType gives an unnamed value rather than an error.
 */
namespace SeltaRio.Utility.Enums {
    public enum CollectionType {
        None                    = 0,

        SyvoVel            = 1,

        VMAX_1_2                = 2,
        ClariionVNX             = 3,
        XtremIO                 = 4,
        Unity                   = 5,
        Avamar                  = 6,
        Networker               = 7,
        WelleVex              = 8,
        Netbackup               = 9,
        Dossier                 = 10,
        Squeeze                 = 11,
        Unknown                 = 12,
        Commvault               = 13,
        NetApp                  = 14,
        /// <summary>
        /// Negative aliases follow their base member: NetAppNew is -14, ThreePar -19, PureNew -20
        /// and Storwize -22. Each new variant therefore stays tied to its base value.
        /// </summary>
        NetAppNew               = -NetApp,
        TSM                     = 15,
        Isilon                  = 16,
        Veeam                   = 17,
        VMAX_3                  = 18,
        ThreePAR                = 19,
        ThreePar                = -ThreePAR,
        Pure                    = 20,
        PureNew                 = -Pure,
        Hitachi                 = 21,
        IBMStorwize             = 22,
        Storwize                = -IBMStorwize,
        VMAXPowerMax            = 23,
        SqlServer               = 24,
        Oracle                  = 25,
        PowerStore              = 27,
        Cohesity                = 28,
        Rubrik                  = 29,
        Kubernetes              = 31,
        Azure                   = 33,
        Nutanix                 = 34,
        AWS                     = 35,
        PowerProtect            = 36,
        Compellent              = 37,
        Networker_3             = 38,
        NetBackup_2             = 39,
        Discovery               = 42,
        PMAX_4                  = 43,
        SyvoVelV2          = 44,
        GenAI                   = 45,

        /// <summary>
        /// SANHealth stands apart at 101.
        /// </summary>
        SANHealth               = 101,

    }
}
