/*
 * Checks that a management API address and login work before collection starts. The constructor
 * rejects blank fields, a non-IP address, or a port outside 1 to 65535, so a built instance always
 * holds a usable address. ValidateCredentials picks a test endpoint by provider type and sends one
 * Basic-authenticated GET through CheckCredentialsAsync. It then turns the result into true, or
 * into a specific exception; the result is null for success, or an exception otherwise.
 * GetClientHandler supplies the certificate rule that every probe client uses.
 */
namespace GartaTro.Collector.Nutanix;

using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using Models;
using Exceptions;
using Utilities;
using Utilities.Extensions;

/// <inheritdoc />
[ExcludeFromCodeCoverage]
public class CredentialManager : ICredentialManager
{
    private readonly Credentials _credentials;
    private readonly ProviderType _providerType;
    /// <summary>
    /// Certificate hash strings that GetClientHandler accepts even when the platform's chain or
    /// name check fails.
    /// </summary>
    private readonly List<string> _validCertificates = new();

    public CredentialManager(Credentials credentials, ProviderType providerType = ProviderType.V2)
    {
        // A null credentials object fails here with NullReferenceException before any guard
        // message, because its properties are read directly.
        Guard.ArgumentIsNotNullOrEmpty(credentials.Username, "Username");
        Guard.ArgumentIsNotNullOrEmpty(credentials.Password, "Password");
        Guard.ArgumentIsNotNullOrEmpty(credentials.PrismIp, "PrismIp");
        Guard.ArgumentIsNotNullOrEmpty(credentials.Port, "Port");

        CheckAddressParameters(credentials.PrismIp, credentials.Port);

        _credentials = credentials;
        _providerType = providerType;
    }

    /// <inheritdoc />
    public HttpClientHandler GetClientHandler()
    {
        // A server certificate passes when the platform finds no SSL policy errors, or when its
        // hash string appears in _validCertificates; a null certificate with errors is refused.
        HttpClientHandler handler = new()
        {
            ClientCertificateOptions = ClientCertificateOption.Manual,
            ServerCertificateCustomValidationCallback =
                (_, cert, chain, errors) =>
                    errors == SslPolicyErrors.None ||
                    (cert != null && _validCertificates.Contains(cert.GetCertHashString()))
        };

        return handler;
    }

    /// <inheritdoc />
    public async Task<bool> ValidateCredentials(CancellationToken cancellationToken)
    {
        string baseUri;
        string endpoint;

        switch (_providerType)
        {
            case ProviderType.V4:
                baseUri = "/api/clustermgmt/v4.1";
                endpoint = "/config/clusters?$limit=1";
                break;
            default:
                baseUri = "/PrismGateway/services/rest/v2.0";
                endpoint = "/data_at_rest_encryption";
                break;
        }

        string httpsUrl = "https://" + _credentials.PrismHost + ":" + _credentials.Port + baseUri + endpoint;
        string authHeader = Convert.ToBase64String(Encoding.ASCII.GetBytes(_credentials.Username + ":" + _credentials.Password));

        // Null means a 2xx reply; anything else is the exception that explains why the probe
        // failed.
        var validCredentials = await CheckCredentialsAsync(httpsUrl, authHeader, cancellationToken);

        if (validCredentials is null)
        {
            return true;
        }

        // For V2 only, a failed probe is repeated over plain HTTP on port 80 with the same path, and
        // the second result replaces the first for the error mapping below, unless the first reply
        // rejected the credentials.
        if (_providerType == ProviderType.V2)
        {
            var httpUrl = $"http://{_credentials.PrismHost}:{80}{baseUri}{endpoint}";
                
            var retryResult = await CheckCredentialsAsync(httpUrl, authHeader, cancellationToken);
                
            if (retryResult is null)
            {
                return true;
            }   

            if (validCredentials is not InvalidCredentialsException)
            {
                validCredentials = retryResult;
            }
        }
        
        if (validCredentials is HttpRequestException
            && (validCredentials.Message == "A socket operation was attempted to an unreachable host."
                || validCredentials.InnerException is SocketException))
        {
            throw new ConnectivityException(validCredentials.Message);
        }
        
        // HttpClient reports its 5-second timeout as a cancellation. If the caller's token was not
        // cancelled, the timeout is read as an unreachable address; otherwise the cancellation is
        // passed on.
        if (validCredentials is OperationCanceledException)
        {
            if (!cancellationToken.IsCancellationRequested)
            {
                throw new InvalidAddressException("Invalid Address. Please check provided Prism Element IP.");
            }
            
            throw new OperationCanceledException(validCredentials.Message); 
        }

        // Reached for a non-success status and for every exception not matched above.
        throw new InvalidCredentialsException("Invalid Credentials. Please check provided Username and Password.");
    }
    
    private static void CheckAddressParameters(string PrismIp, string port)
    {
        // Only IP literals pass; a host name is rejected here.
        var prismIpIsValid = IPAddress.TryParse(PrismIp, out _);

        // A port that does not parse leaves portNumber at 0, which is outside the range, so "abc"
        // and "0" both fail just as "70000" does.
        int.TryParse(port, out var portNumber);
        var portIsValid = Enumerable.Range(1, 65535).Contains(portNumber);

        if (!prismIpIsValid || !portIsValid)
        {
            throw new InvalidAddressException("Invalid Address. Please check provided Prism Element IP.");
        }
    }
    
    private async Task<Exception?> CheckCredentialsAsync(string validationUrl, string authHeader, CancellationToken cancellationToken)
    {
        Exception? exception = null;

        try
        {
            // A fresh client and handler are made for each probe; disposing the client also
            // disposes the handler it was built with.
            using var client = new HttpClient(GetClientHandler());
            client.Timeout = TimeSpan.FromSeconds(5);

            using var httpResponse = await client.ThreadSafeCallAsync(new Uri(validationUrl), HttpMethod.Get, h =>
            {
                h.Authorization = new AuthenticationHeaderValue("Basic", authHeader);
            }, cancellationToken);

            if (httpResponse.IsSuccessStatusCode)
            {
                return null;
            }

            exception = new InvalidCredentialsException();
        }
        catch (Exception e)
        {
            exception = e;
        }

        return exception;
    }
}
