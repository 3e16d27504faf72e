/*
 * Each scan status is a distinct bit, so statuses can be combined and tested with masks. The last
 * members group them into persistent errors, in-progress states and completed states. Numeric
 * order is not lifecycle order: Timeout (64) sits below Connected (4096).
 */
using System;

namespace GartaTro.RapidDiscovery.Orchestrator.Common
{
    [Flags]
    public enum RapidDiscoveryScanStatus
    {
        None = 0,

        // Initial State = 9
        New = 1,
        ValidHost = 8,

        DnsLookupFailed = 2,
        InvalidHost = 4,
        Cancelled = 128,
        Unauthorized = 512,
        InvalidProtocol = 1024,
        InvalidTarget = 2048,

        Queued = 16,
        Connecting = 32,
        Connected = 4096,
        Gathering = 8192,
        PartialSuccess = 32768,

        Success = 65536,
        Timeout = 64,
        ConnectionError = 256,
        ProtocolError = 16384,

        // The names the network sweep and directory converters give the discovery states.
        Pending = ValidHost,
        Unreachable = InvalidHost,
        IpAddressConflict = DnsLookupFailed,

        // Tested by SeltaRio's scan list (a device in Error leaves the list); nothing in the
        // orchestrator sets it.
        Error = 131072,

        /// <summary>
        /// This equals 9, the same value as ValidHost | New.
        /// </summary>
        InitialState =
            8 // ValidHost flags
            | 1, // New flags

        PersistentError = InvalidHost | Unauthorized | InvalidProtocol | InvalidTarget,
        Intermediate = Queued | Connecting | Connected | Gathering,
        Complete = PartialSuccess | Success
    }
}
