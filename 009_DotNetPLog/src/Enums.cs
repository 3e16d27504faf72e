namespace DotNetPLog
{
    public enum TargetProtocol
    {
        NONE = 0,
        /// <summary>
        /// Values from 1 to 12 are implicit; PLOG_TARGET_AVAMAR jumps to 13, leaving 12 unnamed,
        /// and TargetProtocolType keeps the same numbers member by member.
        /// </summary>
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
        PLOG_TARGET_IBM
    }

    public enum UploadWebApiCompleteStatus
    {
        /// <summary>
        /// OK is zero, so an unset status reads as OK.
        /// </summary>
        OK,
        ERROR,
        CANCELLED
    }

    public enum TargetStatus
    {
        TARGET_CONNECTED,
        TARGET_ERROR
    }

    public enum WebServiceStatus
    {
        WEBSERVICE_NOT_USED,
        WEBSERVICE_CONNECTED,
        WEBSERVICE_DROPPED
    }

    public enum TargetProtocolType
    {
        /// <summary>
        /// Same numeric layout as TargetProtocol, including the jump to 13, so the two convert by
        /// cast; adding a member to one needs the same value in the other.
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
        TARGET_IBM
    }
}
