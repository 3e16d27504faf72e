/*
 * Columns a list can sort by. None is 0 and the default.
 */
namespace SeltaRio.Utility.Enums.RapidDiscovery
{
    public enum SortColumn
    {
        None,
        HostName,
        IpAddress,
        Os,
        SslCertificate,
        Status
    }
}
