/*
 * Validates saved-target input and forwards every settings operation to ISavedSettingsModel, which
 * does the file work. Existence checks, loading and deletion pass straight through. Only AddTarget
 * checks its arguments, so bad input throws before the settings file is read or written.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.GenAI.Facades;
using GartaTro.GenAI.DomainObjects;
using GartaTro.GenAI.DomainObjects.Settings;
using GartaTro.GenAI.Models;

namespace GartaTro.GenAI.SavedSettings.Impl
{
    public class SavedSettingsController : ISavedSettingsController
    {
        private readonly SavedSettings.ISavedSettingsModel _savedSettingsModel;

        public SavedSettingsController(ISavedSettingsModel savedSettingsModel)
        {
            _savedSettingsModel = savedSettingsModel ?? throw new ArgumentNullException(nameof(savedSettingsModel));
        }

        public Task<bool> SavedSettingsExist(CancellationToken cancellationToken) =>
            _savedSettingsModel.SavedSettingsExist(cancellationToken);

        /// <summary>
        /// Qualified as DomainObjects.Settings.SavedSettings because, inside this namespace, the
        /// bare name SavedSettings resolves to the GartaTro.GenAI.SavedSettings namespace.
        /// </summary>
        public Task<DomainObjects.Settings.SavedSettings> Load(CancellationToken cancellationToken) =>
            _savedSettingsModel.Load(cancellationToken);

        public Task Delete(CancellationToken cancellationToken) => _savedSettingsModel.Delete(cancellationToken);

        /// <summary>
        /// Whitespace-only values count as missing. Validation exceptions are thrown synchronously
        /// from the call, not through the returned task.
        /// </summary>
        public Task AddTarget(string serverAddress, string username, CommunicationProtocol protocol, CancellationToken cancellationToken, SshElevationMethod? elevationMethod = null, string suUsername = null)
        {
            if (string.IsNullOrWhiteSpace(serverAddress))
            {
                throw new ArgumentOutOfRangeException(nameof(serverAddress), serverAddress, "Server Address must be provided.");
            }

            if (string.IsNullOrWhiteSpace(username))
            {
                throw new ArgumentOutOfRangeException(nameof(username), username, "Username must be provided.");
            }

            // An su username is required only for Su. Su with a null suUsername throws, while Sudo
            // or a null elevation method accept a missing one.
            if (elevationMethod.HasValue && elevationMethod.Value == SshElevationMethod.Su && string.IsNullOrWhiteSpace(suUsername))
            {
                throw new ArgumentOutOfRangeException(nameof(suUsername), suUsername, "SU Username must be provided when elevated method is su.");
            }

            return _savedSettingsModel.AddTarget(serverAddress, username, protocol, cancellationToken, elevationMethod, suUsername);
        }

    }
}
