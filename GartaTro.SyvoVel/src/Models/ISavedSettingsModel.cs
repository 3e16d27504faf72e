/*
 * Declares the contract for persisted settings: checking whether they exist, adding a target
 * server, loading them as SavedSettings, and deleting them, all asynchronously with cancellation.
 */
using GartaTro.SyvoVel.DomainObjects;
using GartaTro.SyvoVel.DomainObjects.Settings;
using System.Threading;
using System.Threading.Tasks;
using SshElevationMethod = GartaTro.GenAI.DomainObjects.SshElevationMethod;

namespace GartaTro.SyvoVel.Models
{
    public interface ISavedSettingsModel
    {
        Task<bool> SavedSettingsExist(CancellationToken cancellationToken);
        /// <summary>
        /// Elevation method, su username and the VM performance flag are all nullable and default
        /// to null, so a caller can leave them unset.
        /// </summary>
        Task AddTarget(string serverAddress, string username, CommunicationProtocol protocol, CancellationToken cancellationToken, SshElevationMethod? elevationMethod = null, string suUsername = null, bool? getVmPerformance = null);
        Task<SavedSettings> Load(CancellationToken cancellationToken);
        Task Delete(CancellationToken cancellationToken);
    }
}
