/*
 * Written for this build from its callers (desktop connection pages, rapid discovery): checks the
 * TLS certificate a server presents.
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
