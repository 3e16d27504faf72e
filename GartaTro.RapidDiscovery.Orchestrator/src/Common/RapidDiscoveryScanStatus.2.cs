/*
 * Bit flags tracking a device's progress through a scan. The values fall into host validation,
 * connection, gathering and outcome groups. Composite masks let a caller test a whole group at
 * once.
 */
using System;

namespace GartaTro.RapidDiscovery.Orchestrator.Common
{
    [Flags]
    public enum RapidDiscoveryScanStatus
    {
        None                = 0,
        New                 = 0x1,
        DnsLookupFailed     = 0x2,
        InvalidHost         = 0x4,
        ValidHost           = 0x8,
        /// <summary>
        /// Combines New and ValidHost: 0x1 | 0x8 = 0x9.
        /// </summary>
        InitialState        = 0x9,

        Queued              = 0x10,
        Connecting          = 0x20,
        Timeout             = 0x40,
        Cancelled           = 0x80,
        ConnectionError     = 0x100,
        Unauthorized        = 0x200,
        InvalidProtocol     = 0x400,
        InvalidTarget       = 0x800,
        /// <summary>
        /// Mask value 0xE04, so (status &amp; PersistentError) != 0 detects any of its four flags;
        /// ConnectionError, Timeout and ProtocolError are outside it.
        /// </summary>
        PersistentError     = InvalidHost
                            | Unauthorized
                            | InvalidProtocol
                            | InvalidTarget,

        Connected           = 0x1000,
        Gathering           = 0x2000,
        ProtocolError       = 0x4000,
        /// <summary>
        /// Mask value 0x3030; ProtocolError (0x4000) is not part of it even though its bit lies
        /// within this group.
        /// </summary>
        Intermediate        = Queued
                            | Connecting
                            | Connected
                            | Gathering,

        PartialSuccess      = 0x8000,
        Success             = 0x10000,
        /// <summary>
        /// Either outcome flag satisfies a (status &amp; Complete) != 0 test: 0x8000 | 0x10000 =
        /// 0x18000.
        /// </summary>
        Complete            = Success
                            | PartialSuccess
     }
}
