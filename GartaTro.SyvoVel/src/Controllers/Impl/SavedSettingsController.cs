/*
 * Gives callers access to the saved target settings. It checks the inputs for a new target, then
 * passes every request, including the existence check, loading and deletion, to the injected
 * settings model. The controller keeps no state of its own beyond that model.
 */
using GartaTro.SyvoVel.DomainObjects;
using GartaTro.SyvoVel.DomainObjects.Settings;
using GartaTro.SyvoVel.Models;
using System;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using SshElevationMethod = GartaTro.GenAI.DomainObjects.SshElevationMethod;
namespace GartaTro.SyvoVel.Controllers.Impl
{
    public class SavedSettingsController : ISavedSettingsController
    {
        private readonly ISavedSettingsModel _savedSettingsModel;

        public SavedSettingsController(ISavedSettingsModel savedSettingsModel)
        {
            _savedSettingsModel = savedSettingsModel;
        }

        public async Task<bool> SavedSettingsExist(CancellationToken cancellationToken)
        {
            return await _savedSettingsModel.SavedSettingsExist(cancellationToken);
        }

        public async Task AddTarget(string serverAddress, string username, CommunicationProtocol protocol, CancellationToken cancellationToken, SshElevationMethod? elevationMethod = null, string suUsername = null, bool? getVmPerformance = null)
        {
            // Null, empty and whitespace-only values are all refused, with
            // ArgumentOutOfRangeException rather than ArgumentException; protocol and the optional
            // SSH values are not checked.
            if (string.IsNullOrWhiteSpace(serverAddress))
            {
                throw new ArgumentOutOfRangeException(nameof(serverAddress), serverAddress, "Server Address must be provided.");
            }

            if (string.IsNullOrWhiteSpace(username))
            {
                throw new ArgumentOutOfRangeException(nameof(username), username, "Username must be provided.");
            }

            // The optional elevation method, su username and VM performance flag reach the model
            // as given, including null when the caller leaves them out.
            await _savedSettingsModel.AddTarget(serverAddress, username, protocol, cancellationToken, elevationMethod, suUsername, getVmPerformance);
        }

        /// <summary>
        /// The local system is stored as a WMI target with null address and username, so these
        /// nulls must stay allowed in the model's AddTarget. The address it was reached by is not
        /// kept: a saved local target is reconnected by this machine's name.
        /// </summary>
        public async Task AddLocalSystem(CancellationToken cancellationToken, string localServerAddress = null)
        {
            // The elevation method, su username and VM performance options stay at their null
            // defaults for this WMI target.
            await _savedSettingsModel.AddTarget(null, null, CommunicationProtocol.Wmi, cancellationToken);
        }

        public async Task<SavedSettings> Load(CancellationToken cancellationToken)
        {
            return await _savedSettingsModel.Load(cancellationToken);
        }

        public async Task Delete(CancellationToken cancellationToken)
        {
            await _savedSettingsModel.Delete(cancellationToken);
        }
    }
}
