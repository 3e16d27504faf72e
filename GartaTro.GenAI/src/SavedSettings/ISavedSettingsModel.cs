/*
 * Contract for persisting saved targets: check for, load, delete and add to the settings file. In
 * SavedSettingsModel, Load returns null when no file exists, and AddTarget replaces any entry with
 * the same protocol and address.
 */
using System.Threading;
using System.Threading.Tasks;
using GartaTro.GenAI.DomainObjects;
using GartaTro.GenAI.DomainObjects.Settings;

namespace GartaTro.GenAI.SavedSettings
{
    public interface ISavedSettingsModel
    {
        Task<bool> SavedSettingsExist(CancellationToken cancellationToken);

        Task<DomainObjects.Settings.SavedSettings> Load(CancellationToken cancellationToken);

        Task Delete(CancellationToken cancellationToken);

        Task AddTarget(string serverAddress, string username, CommunicationProtocol protocol, CancellationToken cancellationToken, SshElevationMethod? elevationMethod = null, string suUsername = null);
    }
}
