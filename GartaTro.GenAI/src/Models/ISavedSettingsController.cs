/*
 * Contract for the settings controller, through which callers check, load, delete and add saved
 * targets. It mirrors ISavedSettingsModel; the implementation adds argument checks before
 * delegating.
 */
using System.Threading;
using System.Threading.Tasks;
using GartaTro.GenAI.DomainObjects;
using GartaTro.GenAI.DomainObjects.Settings;

namespace GartaTro.GenAI.Models
{
    public interface ISavedSettingsController
    {
        Task<bool> SavedSettingsExist(CancellationToken cancellationToken);
        Task<DomainObjects.Settings.SavedSettings> Load(CancellationToken cancellationToken);
        Task Delete(CancellationToken cancellationToken);
        Task AddTarget(string serverAddress, string username, CommunicationProtocol protocol, CancellationToken cancellationToken, SshElevationMethod? elevationMethod = null, string suUsername = null);
    }
}
