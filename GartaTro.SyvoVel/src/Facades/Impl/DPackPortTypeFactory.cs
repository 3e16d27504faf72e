using System;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Security;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.SyvoVel.CollectorApiService;
using GartaTro.SyvoVel.Infrastructure;

namespace GartaTro.SyvoVel.Facades.Impl
{
    /// <summary>
    /// Makes collector service clients for the web service address of the configuration (the meta
    /// file's WebServiceUrl). Over https the configured client certificate, when there is one, is
    /// presented; ignoreServerCertificateErrors (the no-SSL-verification debug option) accepts any
    /// server certificate.
    /// </summary>
    public class DPackPortTypeFactory : IDPackPortTypeFactory
    {
        private readonly IMetaConfiguration _metaConfiguration;
        private readonly ICryptoFactory _cryptoFactory;
        private readonly bool _ignoreServerCertificateErrors;

        public DPackPortTypeFactory(IMetaConfiguration metaConfiguration, ICryptoFactory cryptoFactory, bool ignoreServerCertificateErrors)
        {
            _metaConfiguration = metaConfiguration;
            _cryptoFactory = cryptoFactory;
            _ignoreServerCertificateErrors = ignoreServerCertificateErrors;
        }

        public ValdafenPortType GetValdafenPortType()
        {
            if (string.IsNullOrWhiteSpace(_metaConfiguration.WebServiceUrl))
            {
                throw new InvalidOperationException("No web service address is configured.");
            }

            var address = new Uri(_metaConfiguration.WebServiceUrl);
            var useClientCertificate = _metaConfiguration.ClientCert != null && _metaConfiguration.ClientCert.Length > 0;
            System.ServiceModel.Channels.Binding binding;
            if (address.Scheme == Uri.UriSchemeHttps)
            {
                var httpsBinding = new BasicHttpsBinding { MaxReceivedMessageSize = int.MaxValue };
                httpsBinding.Security.Mode = BasicHttpsSecurityMode.Transport;
                httpsBinding.Security.Transport.ClientCredentialType = useClientCertificate ? HttpClientCredentialType.Certificate : HttpClientCredentialType.None;
                binding = httpsBinding;
            }
            else
            {
                binding = new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue };
            }

            var client = new ValdafenPortTypeClient(binding, new EndpointAddress(address));
            if (address.Scheme == Uri.UriSchemeHttps && useClientCertificate)
            {
                client.ClientCredentials.ClientCertificate.Certificate = _cryptoFactory.GetX509Certificate2();
            }

            if (_ignoreServerCertificateErrors)
            {
                client.ClientCredentials.ServiceCertificate.SslCertificateAuthentication = new X509ServiceCertificateAuthentication { CertificateValidationMode = X509CertificateValidationMode.None, RevocationMode = X509RevocationMode.NoCheck };
            }

            return client;
        }

        public OperationContextScope GetOperationContextScope(ValdafenPortType client)
        {
            return new OperationContextScope(((ValdafenPortTypeClient)client).InnerChannel);
        }

        public IOperationContextWrapper GetCurrentOperationContext()
        {
            return new OperationContextWrapper(OperationContext.Current);
        }
    }
}
