/*
 * Persists a list of monitoring targets in one JSON settings file through the file-system facade.
 * Load returns null when the file is absent. AddTarget goes through BuildSavedSettings, which
 * loads the current contents or starts an empty target list, appends the new target unless an
 * equal one is already stored, and hands the whole object back for Save to overwrite the file.
 * Delete removes the file, so the next Load returns null and the next AddTarget starts a fresh
 * list.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.SyvoVel.BusinessObjects;
using GartaTro.SyvoVel.DomainObjects;
using GartaTro.SyvoVel.Facades;
using System;
using System.Linq;
using GartaTro.SyvoVel.DomainObjects.Settings;
using CommunicationProtocol = GartaTro.SyvoVel.DomainObjects.CommunicationProtocol;
using SshElevationMethod = GartaTro.GenAI.DomainObjects.SshElevationMethod;

namespace GartaTro.SyvoVel.Models.Impl
{
    public class SavedSettingsModel : ISavedSettingsModel
    {
        private readonly IFileSystemFacade _fileSystemFacade;
        /// <summary>
        /// Relative name handed to the facade on every call; SavedSettingsExist, Load, AddTarget
        /// and Delete all act on this one file.
        /// </summary>
        private const string SettingsFilename = "GartaTro_Configuration.json";

        public SavedSettingsModel (IFileSystemFacade fileSystemFacade)
        {
            _fileSystemFacade = fileSystemFacade;
        }

        public async Task<bool> SavedSettingsExist(CancellationToken cancellationToken)
        {
            return await _fileSystemFacade.FileExists(SettingsFilename, cancellationToken);
        }

        public async Task<SavedSettings> Load(CancellationToken cancellationToken)
        {
            // Existence is checked first so that a missing file yields null instead of a read of
            // an absent file; callers must handle the null.
            if (await _fileSystemFacade.FileExists(SettingsFilename, cancellationToken) == false)
            {
                return null;
            }

            return await _fileSystemFacade.GetData<SavedSettings>(SettingsFilename, cancellationToken);
        }

        private const string _localString = "local";

        /// <summary>
        /// The optional SSH-related values are stored as given, nulls included, but they play no
        /// part in the duplicate check, so they are kept only when the target is new.
        /// </summary>
        public async Task AddTarget(string serverAddress, string username, CommunicationProtocol protocol, CancellationToken cancellationToken, SshElevationMethod? elevationMethod = null, string suUsername = null, bool? getVmPerformance = null)
        {
            var savedSettings = await BuildSavedSettings(serverAddress, protocol, username, elevationMethod, suUsername, getVmPerformance);
            if (savedSettings == null)
            {
                return;
            }

            await _fileSystemFacade.Save(SettingsFilename, savedSettings, cancellationToken);
        }

        public async Task Delete(CancellationToken cancellationToken)
        {
            await _fileSystemFacade.Delete(SettingsFilename, cancellationToken);
        }

        /// <summary>
        /// The read here uses CancellationToken.None, so only the later Save in AddTarget sees the
        /// caller's token.
        /// </summary>
        private async Task<SavedSettings> BuildSavedSettings(string serverAddress, CommunicationProtocol protocol = CommunicationProtocol.Wmi, string username = "", SshElevationMethod? elevationMethod = null, string suUsername = null, bool? getVmPerformance = null)
        {
            var savedSettings = await Load(CancellationToken.None);

            if (savedSettings == null)
            {
                savedSettings = new SavedSettings
                {
                    Targets = new List<Target>()
                };
            }

            var newTarget = new Target();

            // The target becomes a local one only when address and username are both null and the
            // protocol value is zero; it then gets Type "local" and none of the other fields are
            // set.
            if (serverAddress == null & username == null & (int)protocol == 0)
            {
                newTarget.Type = _localString;
            }
            else
            {
                // Protocol value zero is written as "windows" and the vCenter protocol (which has
                // several names) as "vcenter"; any other value is written as its lower-case enum
                // name.
                var protocolString = (int)protocol == 0 ? "windows" : protocol == CommunicationProtocol.VCenter ? "vcenter" : protocol.ToString().ToLower();

                newTarget.Type = protocolString;
                newTarget.Address = serverAddress;
                newTarget.Username = username ?? null;
                newTarget.ElevationMethod = elevationMethod;
                newTarget.SuUsername = suUsername;
                newTarget.GetVmPerformance = getVmPerformance;
            }

            // Duplicates are judged on Address, Username and Type alone, so re-adding the same
            // server and user with a different elevation method leaves the stored entry unchanged,
            // yet the file is still rewritten.
            if (savedSettings.Targets.Any(target => newTarget.Address == target.Address && newTarget.Username == target.Username && newTarget.Type == target.Type) == false)
            {
                savedSettings.Targets.Add(newTarget);
            }

            return savedSettings;
        }
    }
}
