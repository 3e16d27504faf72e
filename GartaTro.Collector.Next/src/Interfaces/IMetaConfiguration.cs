/*
 * Holds the session-wide settings. Certificates, the client key and connection secrets are typed
 * as SecureString, next to user and managed-contact display details, service URLs, the collector
 * id and flags for demo, restricted and unregistered use. It also exposes enabled features, custom
 * settings, default asset types and parameters. Most members are read-only; only a few have
 * setters.
 */
using System.Collections.Generic;
using System.Security;

namespace GartaTro.Collector.Next.Interfaces
{
    public interface IMetaConfiguration
    {
        SecureString ServerCert { get; }
        SecureString ClientCert { get; }
        SecureString ClientKey { get; }
        string UserDisplayFirstName { get; }
        string UserDisplayLastName { get; }
        string UserDisplayCompany { get; }
        string ChannelDisplayCompany { get; }
        string WebServiceUrl { get; }
        string AppUrl { get; }
        string CollectorId { get; }
        SecureString Iokit2Key { get; }
        /// <summary>
        /// Settable, unlike the other SecureString members, so it can be replaced during the
        /// session.
        /// </summary>
        SecureString TelemetryConnectionString { get; set; }
        string ManagedFirstName { get; }
        string ManagedLastName { get; }
        string ManagedCompany { get; }
        string ManagedEmail { get; }
        bool DemoCollector { get; }
        byte[] Logo { get; }
        string UploaderWebServiceUrl { get; }
        bool IsOemRestricted { get; }
        bool IsUnregisteredUser { get; }
        ISet<string> EnabledFeatures { get; }
        IDictionary<string, string> CustomSettings { get; }
        ISet<string> DefaultAssetTypes { get; }
        IDictionary<string, string> Parameters { get; }
        string[] ObfuscateParameters { get; set; }
        /// <summary>
        /// A plain string, so this interface does not check which log levels it accepts.
        /// </summary>
        string MinLogLevel { get; set; }
    }
}
