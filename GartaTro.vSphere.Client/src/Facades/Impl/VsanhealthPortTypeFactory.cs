/*
 * Builds SOAP clients for the vSAN health endpoint on the host of an existing session. Create uses
 * the same binding settings as VimPortTypeFactory, apart from the urn:vsan namespace. It then
 * copies the session cookie from ClientSession into the new client's cookie container, so calls
 * run in the session that is already logged in. As in VimPortTypeFactory, the constructor adds a
 * process-wide certificate callback that Dispose removes.
 */
using System;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;
using GartaTro.vSphere.Client.DomainObjects.Impl;
using GartaTro.vSphere.vSan.Proxy;

namespace GartaTro.vSphere.Client.Facades.Impl;

public sealed class VsanhealthPortTypeFactory : IVsanhealthPortTypeFactory, IDisposable
{
    private readonly bool _ignoreServerCertificateErrors;

    public VsanhealthPortTypeFactory(bool ignoreServerCertificateErrors)
    {
        _ignoreServerCertificateErrors = ignoreServerCertificateErrors;

        ServicePointManager.ServerCertificateValidationCallback += ServerCertificateValidationCallback;
    }


    /// <summary>
    /// Needs a session whose Hostname and EvteToSoapSession are already filled, since both go into
    /// the endpoint and the cookie.
    /// </summary>
    public VsanhealthPortType Create(ClientSession clientSession)
    {
        var binding = new BasicHttpsBinding
        {
            AllowCookies = true,
            MaxReceivedMessageSize = int.MaxValue,
            Namespace = "urn:vsan",
            Security =
            {
                Mode = BasicHttpsSecurityMode.Transport
            }
        };

        var property = binding
            .GetType()
            .GetProperty("ReaderQuotas");

        // Reflection lifts every reader limit to int.MaxValue, and is skipped if ReaderQuotas is
        // missing.
        property?.SetValue(binding, new XmlDictionaryReaderQuotas
        {
            MaxStringContentLength = int.MaxValue,
            MaxArrayLength = int.MaxValue,
            MaxBytesPerRead = int.MaxValue,
            MaxDepth = int.MaxValue,
            MaxNameTableCharCount = int.MaxValue
        }, null);

        var client = new VsanhealthPortTypeClient(binding, new EndpointAddress($"https://{clientSession.Hostname}/vsanHealth"));
        // WCF on .NET does not consult the ServicePointManager callback, so the option is set on the client.
        if (_ignoreServerCertificateErrors)
            client.ClientCredentials.ServiceCertificate.SslCertificateAuthentication = new System.ServiceModel.Security.X509ServiceCertificateAuthentication { CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.None, RevocationMode = X509RevocationMode.NoCheck };

        // A path of "/" and the session hostname as domain make the cookie apply to every path on
        // that host. Secure limits it to HTTPS, which this endpoint uses.
        var cookie = new Cookie(ClientSession.EvteToSoapSessionCookieName, clientSession.EvteToSoapSession, "/", clientSession.Hostname)
        {
            Secure = true
        };

        // The cookie container exists because AllowCookies is true. Adding the cookie before any
        // call makes the first request carry the session.
        client.InnerChannel.GetProperty<IHttpCookieContainerManager>().CookieContainer.Add(cookie);

        return client;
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
