/*
 * Builds SOAP clients for the vim25 endpoint on the /sdk path over HTTPS. The constructor hooks a
 * certificate callback into the process-wide ServicePointManager, and Dispose removes it, so each
 * instance needs disposing. Create applies the binding below and, when the flag is set, turns off
 * certificate checks on the client itself. GetInnerChannel and GetEndpointAddress cast back to the
 * concrete client, so they accept only ports made by Create.
 */
using System;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.Xml;
using GartaTro.vSphere.Proxy;

namespace GartaTro.vSphere.Client.Facades.Impl;

public sealed class VimPortTypeFactory : IVimPortTypeFactory, IDisposable
{
    private readonly bool _ignoreServerCertificateErrors;

    public VimPortTypeFactory(bool ignoreServerCertificateErrors)
    {
        _ignoreServerCertificateErrors = ignoreServerCertificateErrors;

        // The handler is added once per instance and stays on the static event until Dispose
        // removes it.
        ServicePointManager.ServerCertificateValidationCallback += ServerCertificateValidationCallback;
    }


    public VimPortType Create(string serverAddress)
    {
        var client = new VimPortTypeClient(CreateBinding(), new EndpointAddress($"https://{serverAddress}/sdk"));
        // WCF on .NET does not consult the ServicePointManager callback, so the option is set on the client.
        if (_ignoreServerCertificateErrors)
            client.ClientCredentials.ServiceCertificate.SslCertificateAuthentication = new System.ServiceModel.Security.X509ServiceCertificateAuthentication { CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.None, RevocationMode = X509RevocationMode.NoCheck };

        return client;
    }

    private static BasicHttpsBinding CreateBinding()
    {
        // AllowCookies lets the binding keep cookies the server returns across calls on the same
        // client. Transport mode requires HTTPS.
        var binding = new BasicHttpsBinding
        {
            AllowCookies = true,
            MaxReceivedMessageSize = int.MaxValue,
            Namespace = "urn:vim25",
            Security =
            {
                Mode = BasicHttpsSecurityMode.Transport
            }
        };

        // ReaderQuotas is set through reflection and silently skipped if the property is absent.
        // This lifts every reader limit to int.MaxValue, to match the message size limit.
        var property = binding
            .GetType()
            .GetProperty("ReaderQuotas");

        property?.SetValue(binding, new XmlDictionaryReaderQuotas
        {
            MaxStringContentLength = int.MaxValue,
            MaxArrayLength = int.MaxValue,
            MaxBytesPerRead = int.MaxValue,
            MaxDepth = int.MaxValue,
            MaxNameTableCharCount = int.MaxValue
        }, null);

        return binding;
    }

    public IClientChannel GetInnerChannel(VimPortType vimPort)
    {
        // Throws InvalidCastException for any port that is not a VimPortTypeClient.
        return ((VimPortTypeClient)vimPort).InnerChannel;
    }

    public Uri GetEndpointAddress(VimPortType vimPort)
    {
        return ((VimPortTypeClient)vimPort).Endpoint.Address.Uri;
    }

    public void Dispose()
    {
        ServicePointManager.ServerCertificateValidationCallback -= ServerCertificateValidationCallback;
    }

    /// <summary>
    /// Accepts a certificate with no policy errors, or any certificate when the ignore flag was
    /// passed in.
    /// </summary>
    private bool ServerCertificateValidationCallback(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
    {
        // Syntax is if/then in one statement. if allowInvalidCert then true (just return true. We are delegate so return value is a bool)
        return sslPolicyErrors == SslPolicyErrors.None || _ignoreServerCertificateErrors;
    }
}
