/*
 * Enumerates target protocols, upload outcomes, and target and web service states, each in the
 * engine's own PLOG_ or TARGET_ form and in the forms the screens use. TargetProtocol and
 * TargetProtocolType give each kind the same number from 1 to 38, so within that range a value
 * cast from one to the other names the same kind. Each alias shares the value of the member it
 * names, so comparing with either name matches both.
 */
namespace DotNetPLog
{
    public enum TargetProtocol
    {
        NONE = 0,
        PLOG_ADD_TARGET_WMI = 1,
        PLOG_ADD_TARGET_SSH,
        PLOG_ADD_TARGET_EVTETO,
        PLOG_TARGET_PDH,
        PLOG_TARGET_TEST,
        PLOG_TARGET_XTREMIO,
        PLOG_TARGET_UNITY,
        PLOG_TARGET_ISILON,
        PLOG_TARGET_VNX,
        PLOG_TARGET_VMAX1_2,
        PLOG_TARGET_VMAX3,
        /// <summary>
        /// Number 12 is skipped: VMAX3 is 11, the values resume at 13 and run to IBM at 24, and 12
        /// names no target.
        /// </summary>
        PLOG_TARGET_AVAMAR = 13,
        PLOG_TARGET_NETWORKER,
        PLOG_TARGET_NETBACKUP,
        PLOG_TARGET_WELLEVEX,
        PLOG_TARGET_NETAPP,
        PLOG_TARGET_COMMVAULT,
        PLOG_TARGET_TSM,
        PLOG_TARGET_VEEAM,
        PLOG_TARGET_THREEPAR,
        PLOG_TARGET_PURE,
        PLOG_TARGET_HITACHI,
        PLOG_TARGET_IBM,
        /// <summary>
        /// The names the screens use for the members above.
        /// </summary>
        None = NONE,
        WMI = PLOG_ADD_TARGET_WMI,
        WindowsManagementInstrumentation = PLOG_ADD_TARGET_WMI,
        WINDOWS = PLOG_ADD_TARGET_WMI,
        PROTOCOL_WINDOWS = PLOG_ADD_TARGET_WMI,
        SSH = PLOG_ADD_TARGET_SSH,
        Ssh = PLOG_ADD_TARGET_SSH,
        PROTOCOL_SSH = PLOG_ADD_TARGET_SSH,
        VCenter = PLOG_ADD_TARGET_EVTETO,
        VCENTER = PLOG_ADD_TARGET_EVTETO,
        PROTOCOL_VCENTER = PLOG_ADD_TARGET_EVTETO,
        VSPEHERE_SOAP = PLOG_ADD_TARGET_EVTETO,
        VSPEHERE_WS = PLOG_ADD_TARGET_EVTETO,
        XtremIo = PLOG_TARGET_XTREMIO,
        XTREMIO = PLOG_TARGET_XTREMIO,
        Unity = PLOG_TARGET_UNITY,
        UNITY_REST = PLOG_TARGET_UNITY,
        VNX_REST = PLOG_TARGET_VNX,
        NetApp = PLOG_TARGET_NETAPP,
        NetAppManagementServer = PLOG_TARGET_NETAPP,
        ThreePAR = PLOG_TARGET_THREEPAR,
        Pure = PLOG_TARGET_PURE,
        /// <summary>
        /// Target kinds the screens name that this engine has no member for; they take numbers
        /// after the engine's own, the same in TargetProtocolType.
        /// </summary>
        VCS = 25,
        /// <summary>
        /// These members count up from 25: PING is 26, PB 27, and so on to SupportAssist at 38.
        /// </summary>
        PING,
        PB,
        EvtetoPerfCsv,
        NetAppStoragePerformance,
        WindowsPerfCsv,
        OracleStats,
        BackupServer,
        CohesityRestApiServer,
        RubrikRestApiServer,
        AzureImporter,
        AwsImporter,
        KubernetesImporter,
        SupportAssist,
        /// <summary>
        /// Values 39 to 41 have no name here, while TargetProtocolType names them BACKUP, HyperV
        /// and Generic. A TargetProtocolType of 40 (HyperV) cast to this enum therefore has no
        /// name, and LocalSystem (43) and Driver (44) have no name in TargetProtocolType.
        /// </summary>
        WinRM = 42,
        WINRM = WinRM,
        LocalSystem,
        Driver
    }

    public enum UploadWebApiCompleteStatus
    {
        /// <summary>
        /// OK is zero, so an unset status reads as Complete.
        /// </summary>
        OK,
        ERROR,
        CANCELLED,
        Complete = OK,
        Error = ERROR,
        Cancelled = CANCELLED
    }

    public enum TargetStatus
    {
        /// <summary>
        /// TARGET_CONNECTED is zero, so a status that was never assigned reads as connected rather
        /// than PENDING.
        /// </summary>
        TARGET_CONNECTED,
        TARGET_ERROR,
        OK = TARGET_CONNECTED,
        Error = TARGET_ERROR,
        error = TARGET_ERROR,
        FAILED = TARGET_ERROR,
        /// <summary>
        /// States the screens give a target before it connects and after its data is in.
        /// </summary>
        PENDING = 2,
        Downloaded
    }

    public enum WebServiceStatus
    {
        /// <summary>
        /// WEBSERVICE_NOT_USED is zero, so it is the value of an unset status.
        /// </summary>
        WEBSERVICE_NOT_USED,
        WEBSERVICE_CONNECTED,
        WEBSERVICE_DROPPED,
        Connected = WEBSERVICE_CONNECTED
    }

    public enum TargetProtocolType
    {
        /// <summary>
        /// There is no zero member, so the default value of a field of this type, as in a new
        /// Target, names no protocol.
        /// </summary>
        TARGET_WMI = 1,
        TARGET_SSH,
        TARGET_EVTETO,
        TARGET_PDH,
        TARGET_TEST,
        TARGET_XTREMIO,
        TARGET_UNITY,
        TARGET_ISILON,
        TARGET_VNX,
        TARGET_VMAX1_2,
        TARGET_VMAX3,
        TARGET_AVAMAR = 13,
        TARGET_NETWORKER,
        TARGET_NETBACKUP,
        TARGET_WELLEVEX,
        TARGET_NETAPP,
        TARGET_COMMVAULT,
        TARGET_TSM,
        TARGET_VEEAM,
        TARGET_THREEPAR,
        TARGET_PURE,
        TARGET_HITACHI,
        TARGET_IBM,
        /// <summary>
        /// The names the screens use for the members above.
        /// </summary>
        WMI = TARGET_WMI,
        LINUX_SSH = TARGET_SSH,
        EvteTo = TARGET_EVTETO,
        Evteto = TARGET_EVTETO,
        vCenter = TARGET_EVTETO,
        XTREMIO = TARGET_XTREMIO,
        UNITY_REST = TARGET_UNITY,
        VNX_REST = TARGET_VNX,
        NetAppManagementServer = TARGET_NETAPP,
        /// <summary>
        /// Target kinds the screens name that this engine has no member for; the engine never
        /// reports them.
        /// </summary>
        VCS = 25,
        PING,
        /// <summary>
        /// PBSERVER is 27, the same value as PB in TargetProtocol.
        /// </summary>
        PBSERVER,
        EvtetoPerfCsv,
        NetAppStoragePerformance,
        WindowsPerfCsv,
        OracleStats,
        BackupServer,
        CohesityRestApiServer,
        RubrikRestApiServer,
        AzureImporter,
        AwsImporter,
        KubernetesImporter,
        SupportAssist,
        /// <summary>
        /// BACKUP (39), HyperV (40) and Generic (41) have no counterpart in TargetProtocol.
        /// </summary>
        BACKUP,
        HyperV,
        Generic
    }
}
