/*
 * Works on stored settings: checks that they exist, loads them as SavedSettings, deletes them, and
 * adds remote targets or the local system.
 */
using System.Threading;
using System.Threading.Tasks;
using GartaTro.SyvoVel.DomainObjects;
using GartaTro.SyvoVel.DomainObjects.Settings;
using SshElevationMethod = GartaTro.GenAI.DomainObjects.SshElevationMethod;

namespace GartaTro.SyvoVel.Controllers
{
    public interface ISavedSettingsController
    {
        Task<bool> SavedSettingsExist(CancellationToken cancellationToken);
        Task<SavedSettings> Load(CancellationToken cancellationToken);
        Task Delete(CancellationToken cancellationToken);
        /// <summary>
        /// Only the address, username and protocol are required; the SSH elevation method, su
        /// username and VM performance switch are nullable and default to null.
        /// </summary>
        Task AddTarget(string serverAddress, string username, CommunicationProtocol protocol, CancellationToken cancellationToken, SshElevationMethod? elevationMethod = null, string suUsername = null, bool? getVmPerformance = null);
        Task AddLocalSystem(CancellationToken cancellationToken, string localServerAddress = null);
    }
}
