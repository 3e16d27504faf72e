/*
 * Checks the TLS certificate a server presents; the desktop connection pages and rapid discovery
 * use it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Http;

namespace GartaTro.Collector.Common.Interfaces;

public interface ISslVerificationService
{
    Task<SslVerificationResult> Verify(Uri uri, CancellationToken cancellationToken);
}
