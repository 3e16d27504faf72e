using Collector.Common.Interfaces;
using Newtonsoft.Json.Linq;

namespace Collector.Next.Interfaces
{
    /// <summary>
    /// Information about the Collector session / managed collection context 
    /// </summary>
    public interface ICollectorSessionInformation : INextRuntimeObject
    {
        /// <summary>
        /// The logger providing logging context for the current session info
        /// </summary>
        ITrace Log { get; }

        /// <summary>
        /// The configuration information stored for this session 
        /// </summary>
        JObject Config { get; }

        /// <summary>
        /// Provides information on how and where the collection is running 
        /// </summary>
        IFeatureToggle Feature { get; }

        /// <summary>
        /// Provides information on the platform and security context and other 
        /// information on the collector context and/or sub collection prcoess 
        /// </summary>
        IPlatformInfo ExecutionContext { get; }

        /// <summary>
        /// The datastore for this enumeration session 
        /// </summary>
        IDataStore DataStore { get; }

        /// <summary>
        /// The Vault API with which to store secrets associated with the consumer 
        /// </summary>
        ISecretsVault Secrets { get;  }
    }
}
