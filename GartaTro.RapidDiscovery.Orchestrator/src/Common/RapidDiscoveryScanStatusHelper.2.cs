/*
 * Maps one scan status value to its display text from the Language strings. The switch matches
 * exact values, so only statuses carrying a single flag produce text. None, and any combined value
 * such as InitialState (0x9) or Complete (0x18000), match no case and yield an empty string.
 */
using System;
using GartaTro.RapidDiscovery.Orchestrator.ProgressLog;

namespace GartaTro.RapidDiscovery.Orchestrator.Common
{
    public static class RapidDiscoveryScanStatusHelper
    {
        public static String GetStatusText(RapidDiscoveryScanStatus status)
        {
            // Stays empty for any status without a case, so callers get "" rather than an
            // exception for unknown or combined values.
            string retVal = String.Empty;

            // An enum switch compares by equality, not by bit test. For example, Queued |
            // Connecting = 0x30 falls through every case.
            switch (status)
            {
                case RapidDiscoveryScanStatus.New:
                    retVal = Language.RapidDiscoveryOrchestrator_StatusNew;
                    break;
                case RapidDiscoveryScanStatus.ValidHost:
                    retVal = Language.RapidDiscoveryOrchestrator_StatusValidHost;
                    break;
                case RapidDiscoveryScanStatus.InvalidHost:
                    retVal = Language.RapidDiscoveryOrchestrator_StatusInvalidHost;
                    break;
                case RapidDiscoveryScanStatus.DnsLookupFailed:
                    retVal = Language.RapidDiscoveryOrchestrator_StatusDNSLookupFailed;
                    break;

                case RapidDiscoveryScanStatus.Queued:
                    retVal = Language.RapidDiscoveryOrchestrator_StatusQueued;
                    break;
                case RapidDiscoveryScanStatus.Connecting:
                    retVal = Language.RapidDiscoveryOrchestrator_StatusConnecting;
                    break;
                case RapidDiscoveryScanStatus.Connected:
                    retVal = Language.RapidDiscoveryOrchestrator_StatusConnected;
                    break;
                case RapidDiscoveryScanStatus.Gathering:
                    retVal = Language.RapidDiscoveryOrchestrator_StatusGathering;
                    break;

                // PartialSuccess shares the success text, so the returned string alone cannot tell
                // the two outcomes apart.
                case RapidDiscoveryScanStatus.Success:
                case RapidDiscoveryScanStatus.PartialSuccess:
                    retVal = Language.RapidDiscoveryOrchestrator_StatusSuccess;
                    break;

                //Generic connection error.
                case RapidDiscoveryScanStatus.ConnectionError:
                    retVal = Language.RapidDiscoveryOrchestrator_StatusConnectionError;
                    break;
                case RapidDiscoveryScanStatus.Unauthorized:
                    retVal = Language.RapidDiscoveryOrchestrator_StatusUnauthorized;
                    break;
                case RapidDiscoveryScanStatus.InvalidProtocol:
                    retVal = Language.RapidDiscoveryOrchestrator_StatusInvalidProtocol;
                    break;
                case RapidDiscoveryScanStatus.InvalidTarget:
                    retVal = Language.RapidDiscoveryOrchestrator_StatusInvalidTarget;
                    break;
                case RapidDiscoveryScanStatus.ProtocolError:
                    retVal = Language.RapidDiscoveryOrchestrator_StatusProtocolError;
                    break;

                //Generalized failure modes
                case RapidDiscoveryScanStatus.Timeout:
                    retVal = Language.RapidDiscoveryOrchestrator_StatusTimeOut;
                    break;
                case RapidDiscoveryScanStatus.Cancelled:
                    retVal = Language.RapidDiscoveryOrchestrator_StatusCancelled;
                    break;
            }

            return retVal;
        }
    }
}
