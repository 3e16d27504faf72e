/*
 * Keeps saved connection targets in one JSON file in the program's base directory, reading it
 * fully and rewriting it whole through IFileSystemFacade. AddTarget loads the current settings,
 * drops any entry with the same protocol and address, appends the new one and writes everything
 * back. Passwords are never set here, so they are never written.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using GartaTro.GenAI.Facades;
using GartaTro.GenAI.DomainObjects;
using GartaTro.GenAI.DomainObjects.Settings;

namespace GartaTro.GenAI.SavedSettings.Impl
{
    public class SavedSettingsModel : ISavedSettingsModel
    {
        private const string ConfigFileName = "GartaTro_GenAI_Configuration.json";

        private readonly IFileSystemFacade _fileSystemFacade;

        public SavedSettingsModel(IFileSystemFacade fileSystemFacade)
        {
            _fileSystemFacade = fileSystemFacade ?? throw new ArgumentNullException(nameof(fileSystemFacade));
        }

        /// <summary>
        /// Only checks that the file exists; its contents are neither read nor validated.
        /// </summary>
        public Task<bool> SavedSettingsExist(CancellationToken cancellationToken) => _fileSystemFacade.FileExists(GetConfigFilePath()) ? Task.FromResult(true) : Task.FromResult(false);

        public async Task<DomainObjects.Settings.SavedSettings> Load(CancellationToken cancellationToken)
        {
            var configFilePath = GetConfigFilePath();

            if (!_fileSystemFacade.FileExists(configFilePath))
            {
                // A missing file yields null rather than an empty settings object. AddTarget then
                // creates a new settings object with an empty Targets list.
                return null;
            }

            var rawJson = await _fileSystemFacade.ReadAllText(configFilePath);
            return JsonConvert.DeserializeObject<DomainObjects.Settings.SavedSettings>(rawJson);
        }

        public Task Delete(CancellationToken cancellationToken) => _fileSystemFacade.Delete(GetConfigFilePath());

        public async Task AddTarget(string serverAddress, string username, CommunicationProtocol protocol, CancellationToken cancellationToken, SshElevationMethod? elevationMethod = null, string suUsername = null)
        {
            var savedSettings = await Load(cancellationToken);
            savedSettings ??= new DomainObjects.Settings.SavedSettings
            {
                Targets = new System.Collections.Generic.List<Target>()
            };

            // Type is stored lowercased, so CommunicationProtocol.Ssh becomes "ssh", which is the
            // value the duplicate match compares.
            var newTarget = new Target
            {
                Type = protocol.ToString().ToLowerInvariant(),
                Address = serverAddress,
                Username = username,
                ElevationMethod = elevationMethod,
            };

            // The su username is kept only for Su. With Sudo, any suUsername passed in is dropped.
            if (elevationMethod.HasValue && elevationMethod.Value == SshElevationMethod.Su)
            {
                newTarget.SuUsername = suUsername;
            }

            // Remove previous exact protocol + address matches and always add fresh credentials.
            savedSettings.Targets.RemoveAll(target =>
                target.Address == newTarget.Address &&
                target.Type == newTarget.Type);

            // Add appends, so a replaced target moves to the end of the list. The match ignores
            // Username, and Address is compared case-sensitively, so "Host1" and "host1" remain
            // separate entries.
            savedSettings.Targets.Add(newTarget);

            // Ignoring nulls leaves unset fields out of the JSON, such as Password, SuPassword,
            // SuUsername and a null ElevationMethod.
            var settingsJson = JsonConvert.SerializeObject(
                savedSettings,
                new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                });

            await _fileSystemFacade.WriteAllText(GetConfigFilePath(), settingsJson);
        }

        private static string GetConfigFilePath()
        {
            // BaseDirectory is the folder the program loads from, so the file sits beside the
            // executable rather than in a per-user location.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigFileName);
        }
    }
}
