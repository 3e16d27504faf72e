/*
 * Data record for one server found in an Active Directory scan: its identity, the scan results,
 * whether to auto-connect, and the outcome and status of any connection attempt.
 */
namespace DotNetPLog
{
    public class ServerDescriptionFromActiveDirectory
    {
        public string Name { get; set; }
        public string OperatingSystem { get; set; }
        public string Hostname { get; set; }
        public int Index { get; set; }
        public ActiveDirectoryScanResults ScanResults { get; set; }
        public bool TryToAutoConnectThisServer { get; set; }
        public bool WasConnectionAttempted { get; set; }
        public bool DidConnectionFail { get; set; }
        public string Status { get; set; }
        public Target ConnectedTarget { get; set; }
    }
}
