/*
 * Maps each scan status to its localized display text from the Language resources, so every caller
 * shows one string per status. The switch matches whole values only. None and combined flag values
 * such as InitialState, PersistentError or Complete therefore match no case and come back as an
 * empty string, not null.
 */
namespace GartaTro.RapidDiscovery.Orchestrator.Common
{
    /// <summary>
    /// Helpers around the RapidDiscoveryScanStatus enum type.
    /// </summary>
    public static class RapidDiscoveryScanStatusHelper
    {
        /// <summary>
        /// Gets the localized string representation of a given _RapidDiscoveryScanStatus_
        /// status value.
        /// </summary>
        /// <param name="status">
        /// The status to get the current localized <see cref="string"/> representation of.
        /// </param>
        /// <returns>
        /// The localized <see cref="string"/> representation of the given RapidDiscoveryScanStatus value.
        /// </returns>
        public static string GetStatusText(
            this RapidDiscoveryScanStatus status)
        {
            // This value is returned for any status without its own case, so callers must be ready
            // for an empty string.
            string statusText = string.Empty;

            // The whole enum value is compared, not single bits. For example, New | ValidHost (9)
            // matches no case, even though New (1) and ValidHost (8) each have text of their own.
            switch (status)
            {
                case RapidDiscoveryScanStatus.New:
                    statusText = Language.RapidDiscoveryOrchestrator_StatusNew;
                    break;

                case RapidDiscoveryScanStatus.ValidHost:
                    statusText = Language.RapidDiscoveryOrchestrator_StatusValidHost;
                    break;

                case RapidDiscoveryScanStatus.InvalidHost:
                    statusText = Language.RapidDiscoveryOrchestrator_StatusInvalidHost;
                    break;

                case RapidDiscoveryScanStatus.DnsLookupFailed:
                    statusText = Language.RapidDiscoveryOrchestrator_StatusDNSLookupFailed;
                    break;

                case RapidDiscoveryScanStatus.Queued:
                    statusText = Language.RapidDiscoveryOrchestrator_StatusQueued;
                    break;

                case RapidDiscoveryScanStatus.Connecting:
                    statusText = Language.RapidDiscoveryOrchestrator_StatusConnecting;
                    break;

                case RapidDiscoveryScanStatus.Connected:
                    statusText = Language.RapidDiscoveryOrchestrator_StatusConnected;
                    break;

                case RapidDiscoveryScanStatus.Gathering:
                    statusText = Language.RapidDiscoveryOrchestrator_StatusGathering;
                    break;

                // PartialSuccess falls through to the Success text, so the displayed string cannot
                // tell the two apart: 32768 and 65536 both show the success label.
                case RapidDiscoveryScanStatus.PartialSuccess:
                case RapidDiscoveryScanStatus.Success:
                    statusText = Language.RapidDiscoveryOrchestrator_StatusSuccess;
                    break;

                // Each error status has its own resource string here, unlike the two completion
                // statuses above.
                case RapidDiscoveryScanStatus.ConnectionError:
                    statusText = Language.RapidDiscoveryOrchestrator_StatusConnectionError;
                    break;

                case RapidDiscoveryScanStatus.Unauthorized:
                    statusText = Language.RapidDiscoveryOrchestrator_StatusUnauthorized;
                    break;

                case RapidDiscoveryScanStatus.InvalidProtocol:
                    statusText = Language.RapidDiscoveryOrchestrator_StatusInvalidProtocol;
                    break;

                case RapidDiscoveryScanStatus.InvalidTarget:
                    statusText = Language.RapidDiscoveryOrchestrator_StatusInvalidTarget;
                    break;

                case RapidDiscoveryScanStatus.ProtocolError:
                    statusText = Language.RapidDiscoveryOrchestrator_StatusProtocolError;
                    break;

                case RapidDiscoveryScanStatus.Timeout:
                    statusText = Language.RapidDiscoveryOrchestrator_StatusTimeOut;
                    break;

                case RapidDiscoveryScanStatus.Cancelled:
                    statusText = Language.RapidDiscoveryOrchestrator_StatusCancelled;
                    break;
            }

            return statusText;
        }
    }
}
