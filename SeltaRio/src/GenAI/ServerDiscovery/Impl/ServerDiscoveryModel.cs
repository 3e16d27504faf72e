/*
 * Holds the discovery state behind the add-GPU-server flow, along with the calls that change it.
 * VerifySslCertificateAsync probes the exporter's HTTP metrics endpoint before login. AddSshServer
 * then validates its input, refuses repeated addresses, discovers the server, saves it as an SSH
 * target and records it in GpuServers. Every caller of this instance shares GpuServers, so the
 * duplicate check covers all servers added since the last ClearDiscoveryData.
 * StoreCredentialsContext writes login values into the credentials factory's cache, which the add
 * dialog reads to prefill its next login.
 */
using SeltaRio.Common.SshLoginCredentials;
using SeltaRio.Utility.Enums;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.GenAI.BusinessObjects;
using GartaTro.GenAI.Controllers;
using GartaTro.GenAI.DomainObjects;
using GartaTro.GenAI.DomainObjects.Exceptions;
using GartaTro.GenAI.DomainObjects.Settings;
using GartaTro.GenAI.Helpers;
using GartaTro.GenAI.Models;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security;
using System.Threading;
using System.Threading.Tasks;

namespace SeltaRio.GenAI.ServerDiscovery.Impl
{
    public class ServerDiscoveryModel : IServerDiscoveryModel
    {
        private readonly IServerController _serverController;
        private readonly ISavedSettingsController _savedSettingsController;
        private readonly IStepProgressHandlerFactory _stepProgressHandlerFactory;
        private readonly ISshLoginCredentialsModalFactory _sshLoginCredentialsModalFactory;
        private readonly IHttpHelper _httpHelper;
        private readonly ITrace _logger;

		/// <summary>
		/// Starts empty for each instance; only AddSshServer adds to it and only ClearDiscoveryData
		/// empties it.
		/// </summary>
		public ObservableCollection<Server> GpuServers { get; set; }

        public ServerDiscoveryModel(
			IServerController serverController, 
            ISavedSettingsController savedSettingsController,
            IStepProgressHandlerFactory stepProgressHandlerFactory,
            ISshLoginCredentialsModalFactory sshLoginCredentialsModalFactory,
            IHttpHelper httpHelper,
            ITrace logger)
        {
            _serverController = serverController ?? throw new ArgumentNullException(nameof(serverController));
            _savedSettingsController = savedSettingsController ?? throw new ArgumentNullException(nameof(savedSettingsController));
			_stepProgressHandlerFactory = stepProgressHandlerFactory ?? throw new ArgumentNullException(nameof(stepProgressHandlerFactory));
			_sshLoginCredentialsModalFactory = sshLoginCredentialsModalFactory ?? throw new ArgumentNullException(nameof(sshLoginCredentialsModalFactory));
            _httpHelper = httpHelper ?? throw new ArgumentNullException(nameof(httpHelper));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));

            GpuServers = new ObservableCollection<Server>();
        }

        public async Task<SslVerificationState> VerifySslCertificateAsync(string serverAddress, CancellationToken cancellationToken, IProgress<IProgressDetails> progressReport)
        {
            // Progress uses a three-step handler: two steps are advanced before the probe, and
            // Complete is called only on success, so a cancelled or failed check never reports
            // completion.
            var progressHandler = _stepProgressHandlerFactory.Get(progressReport, 3, _logger);
            progressHandler.NextStep(string.Empty);
            progressHandler.NextStep("Verifying SSL Certificate...");

            SslVerificationState sslVerificationState;
            try
            {
                // Check if DCGM exporter is accessible on the remote server
                string url = $"http://{serverAddress}:9400/metrics";
                _logger.Debug($"Checking DCGM exporter API status at {url}");
                // A reachable URL gives HttpValidated and an unreachable one gives
                // NoCertificateFound.
                sslVerificationState = await _httpHelper.IsUrlAccessibleAsync(url) ? SslVerificationState.HttpValidated : SslVerificationState.NoCertificateFound;
                cancellationToken.ThrowIfCancellationRequested();
                _logger.Debug($"DCGM exporter API status check complete for {serverAddress}: {sslVerificationState}");
                progressHandler.Complete("Exporter API Status Check Complete.");
            }
            catch (OperationCanceledException)
            {
                // Cancellation and every other failure of the probe both map to Error instead of
                // propagating, so a failed check still yields a state for the caller.
                _logger.Debug($"DCGM exporter API status check cancelled for {serverAddress}");
                sslVerificationState = SslVerificationState.Error;
            }
            catch (Exception ex)
            {
                _logger.Error($"DCGM exporter API status check error for {serverAddress}: {ex.Message}", ex);
                sslVerificationState = SslVerificationState.Error;
            }
            return sslVerificationState;
        }

        /// <summary>
        /// Overwrites the credentials factory's cached values, which the add view model reads to
        /// prefill its next login dialog; passing a null user name makes that dialog fall back to
        /// the Windows identity.
        /// </summary>
        public void StoreCredentialsContext(string serverAddress, string username, SecureString password, string elevationMethod, string suUsername, SecureString suPassword)
        {
            _sshLoginCredentialsModalFactory.CachedUsername = username;
            _sshLoginCredentialsModalFactory.CachedPassword = password;
            _sshLoginCredentialsModalFactory.CachedSuUsername = suUsername;
            _sshLoginCredentialsModalFactory.CachedSuPassword = suPassword;
        }

        public async Task<Server> AddSshServer(
			string serverAddress, 
			string username, 
			SecureString password,
			string elevationMethod,
			string suUsername,
			SecureString suPassword,
			CancellationToken cancellationToken,
			IProgress<IProgressDetails> progressReport)
        {
            // Blank or whitespace-only input fails here, before any discovery or settings call is
            // made.
            if (string.IsNullOrWhiteSpace(serverAddress))
            {
                throw new ArgumentOutOfRangeException(nameof(serverAddress), serverAddress, "Server address must be provided.");
            }

            if (string.IsNullOrWhiteSpace(username))
            {
                throw new ArgumentOutOfRangeException(nameof(username), username, "Username must be provided.");
            }

            // prevent duplicate ssh servers
            if (GpuServers.Any(s => s.HostName == serverAddress))
            {
                throw new DuplicateServerException(serverAddress);
            }

            // Blank or unparsable text leaves the elevation null; parsing ignores case, so any
            // casing of an enum member name is accepted.
            SshElevationMethod? parsedElevation = null;
            if (!string.IsNullOrWhiteSpace(elevationMethod) &&
                Enum.TryParse<SshElevationMethod>(elevationMethod, ignoreCase: true, out var elevationMethodValue))
            {
                parsedElevation = elevationMethodValue;
            }

            // Discovery receives the address and a null second argument; the first server returned
            // is used, and any others are dropped.
            var gpuServers = await _serverController.Discover(serverAddress, null, cancellationToken, progressReport);
            var addedServer = gpuServers.FirstOrDefault();
            
            // An empty result throws before anything is saved, so no target is stored for a server
            // that was not found.
            if (addedServer == null)
            {
                throw new InvalidOperationException("Server discovery did not return any servers.");
            }

            // The target is saved before the server joins GpuServers, so a failed save leaves the
            // in-memory list unchanged and the same address can be tried again.
            await _savedSettingsController.AddTarget(serverAddress, username, CommunicationProtocol.Ssh, cancellationToken, parsedElevation, suUsername);
            GpuServers.Add(addedServer);
            
            return addedServer;
		}

		public async Task ClearDiscoveryData()
		{
            // Emptying the list also lets previously added addresses pass the duplicate check
            // again.
            GpuServers.Clear();
		}

		public async Task<GartaTro.GenAI.DomainObjects.Settings.SavedSettings> LoadSavedSettings(CancellationToken cancellationToken)
		{
			// load settings from controller
			var savedSettings = await _savedSettingsController.Load(cancellationToken);
			// Returns the settings controller's result unchanged; the token is passed straight
			// through to it.
			return savedSettings;
		}
    }
}
