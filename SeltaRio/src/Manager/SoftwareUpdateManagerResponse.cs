/*
 * Carries the outcome of a software update check: its status, which starts at Initial, and a
 * download URL.
 */
namespace SeltaRio.Manager
{
    public class SoftwareUpdateManagerResponse
    {
        public enum CheckStatus
        {
            Initial = 0,
            InProgress,
            NewVersion,
            LatestVersion,
            Failed,
        }

        public CheckStatus VersionStatus { get; set; }
        public string DownloadUrl { get; set; }
    }
}
