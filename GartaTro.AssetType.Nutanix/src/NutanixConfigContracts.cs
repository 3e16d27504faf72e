/*
 * Declares the settings the adaptor reads. INutanixConfig holds the connection details and
 * provider type, INutanixCollectionConfig exposes the collection Config built from them, and
 * NutanixGatherType names the only gather type. The adaptor rejects a blank PrismIp or Username
 * and a null Password.
 */
using GartaTro.Collector.Nutanix.Models;

namespace GartaTro.AssetType.Nutanix
{
    /// <summary>
    /// Represents the configuration for the Nutanix connector. This interface is used to define an abstraction
    /// so that we can support multiple versions of the Nutanix connector in the future.
    /// </summary>
    internal interface INutanixCollectionConfig
    {
        /// <summary>
        /// Implemented by NutanixCollectionConfig or NutanixCollectionConfigV4, picked by
        /// ProviderType. The adaptor reads it once per collection run and passes the same object to
        /// every collector.
        /// </summary>
        Collector.Nutanix.Configurations.Config CollectionConfig { get; }
    }

    /// <summary>
    /// Represents a config interface for Nutanix.
    /// </summary>
    public interface INutanixConfig
    {
        /// <summary>
        /// Gets or sets a value indicating whether stack trace is enabled.
        /// </summary>
        bool IsStackTraceEnabled { get; set; }

        /// <summary>
        /// Gets or sets the PrismIp property.
        /// </summary>
        /// <value>The PrismIp property.</value>
        string PrismIp { get; set; }

        /// <summary>
        /// Gets or sets the username for the Nutanix connection.
        /// </summary>
        string Username { get; set; }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        string Password { get; set; }

        /// <summary>
        /// Gets or sets the port.
        /// </summary>
        string Port { get; set; }

        /// <summary>
        /// Gets or sets the provider type.
        /// </summary>
        /// <value>The provider type.</value>
        ProviderType ProviderType { get; set; }
    }

    public static class NutanixGatherType
    {
        /// <summary>
        /// Holds the same text as the single GatherType listed in the adaptor's AdaptorConfig
        /// metadata.
        /// </summary>
        public const string Config = "config";
    }
}
