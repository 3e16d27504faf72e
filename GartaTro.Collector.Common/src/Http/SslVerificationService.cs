/*
 * Requests the given https address once and records the certificate errors the TLS handshake saw
 * (None for a valid certificate) and the HTTP status; an unreachable server leaves both null. The
 * desktop connection pages and rapid discovery use it.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Interfaces;

namespace GartaTro.Collector.Common.Http;

public class SslVerificationResult
{
    public SslPolicyErrors? SslPolicyErrors { get; set; }
    public HttpStatusCode? HttpStatusCode { get; set; }
}

public class SslVerificationService : ISslVerificationService
{
    private readonly bool _bypassProxy;

    /// <param name="bypassProxy">true: connect straight to the server (devices on the local network).</param>
    public SslVerificationService(bool bypassProxy = false)
    {
        _bypassProxy = bypassProxy;
    }

    public async Task<SslVerificationResult> Verify(Uri uri, CancellationToken cancellationToken)
    {
        var result = new SslVerificationResult();
        using var handler = new HttpClientHandler
        {
            UseProxy = !_bypassProxy,
            // The check only records what it sees, so the request goes on to get a status code.
            ServerCertificateCustomValidationCallback = (request, certificate, chain, errors) =>
            {
                result.SslPolicyErrors = errors;
                return true;
            }
        };
        using var client = new HttpClient(handler);
        try
        {
            using var response = await client.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
            result.HttpStatusCode = response.StatusCode;
        }
        catch (HttpRequestException)
        {
            // Unreachable, or the connection failed after the handshake: what was seen is kept.
        }
        return result;
    }
}
