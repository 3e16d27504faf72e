/*
 * Downloads the vimService WSDL as text over HTTPS, using a client from the injected factory.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.vSphere.Client.Facades.Impl;

public class VSphereSdkFacade : IVSphereSdkFacade
{
    private readonly IHttpClientFactory _httpClientFactory;

    public VSphereSdkFacade(IHttpClientFactory httpClientFactory)
    {
        _httpClientFactory = httpClientFactory;
    }

    public async Task<string> GetVimServiceWsdl(string serverAddress, CancellationToken cancellationToken)
    {
        var client = _httpClientFactory.CreateClient();

        var request = new HttpRequestMessage(
            HttpMethod.Get,
            $"https://{serverAddress}/sdk/vimService?wsdl");

        var response = await client.SendAsync(request, cancellationToken);

        if (!response.IsSuccessStatusCode)
        {
            // A non-success status yields null rather than an exception, so callers must check for
            // null. Network failures and cancellation still throw.
            return null;
        }

        return await response.Content.ReadAsStringAsync();
    }
}
