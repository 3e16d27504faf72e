/*
 * Runs an SSL certificate check for a server address when its field loses focus, and reports each
 * stage through a state setter supplied by the caller. The caller passes the current state,
 * whether the endpoint changed, and a function that builds the URI to verify. A blank address
 * resets the state to Initial. Otherwise the state moves to InProgress, the verification service
 * is awaited, and its result is mapped to a final state.
 */
using SeltaRio.Utility.Enums;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Http;
using GartaTro.Collector.Common.Interfaces;
using Newtonsoft.Json;
using System;
using System.Threading;
using System.Threading.Tasks;
using static SeltaRio.Utility.SslVerificationResultExtensions;

namespace SeltaRio.Services.Windows.Base
{
    public class SslVerificationHandler
    {
        private readonly ISslVerificationService _sslVerificationService;
        private readonly ITrace _logger;
        /// <summary>
        /// Holds at most one cancellation source per handler; a new check cancels the one before
        /// it.
        /// </summary>
        private CancellationTokenSource _sslCancellationTokenSource;

        public SslVerificationHandler(ISslVerificationService sslVerificationService, ITrace logger)
        {
            Enforce.NotNull(sslVerificationService, nameof(sslVerificationService));
            Enforce.NotNull(logger, nameof(logger));

            _sslVerificationService = sslVerificationService;
            _logger = logger;
        }

        public async Task HandleServerAddressLostFocus(
        string logPrefix,
        string address,
        bool hasEndpointChanged,
        SslVerificationState currentSslState,
        Action<SslVerificationState> setSslState,
        Func<Uri> buildVerificationUri)
        {
            // Skipping while InProgress stops a second focus loss from starting an overlapping
            // check. An unchanged endpoint keeps its earlier result.
            if (currentSslState == SslVerificationState.InProgress || !hasEndpointChanged)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(address))
            {
                setSslState(SslVerificationState.Initial);
                return;
            }

            _logger.Debug($"[{logPrefix}] Validating SSL Certificate for server '{address}'");

            // The previous source is cancelled and disposed before a fresh token is created, which
            // signals an older pending check to stop.
            _sslCancellationTokenSource?.Cancel();
            _sslCancellationTokenSource?.Dispose();
            _sslCancellationTokenSource = new CancellationTokenSource();
            var cancellationToken = _sslCancellationTokenSource.Token;

            try
            {
                // Build the Uri internally using the provided Func
                var verificationUri = buildVerificationUri();

                // InProgress is set only after the URI is built, so an exception from the builder
                // goes straight to Error without ever showing InProgress.
                setSslState(SslVerificationState.InProgress);

                var result = await _sslVerificationService.Verify(verificationUri, cancellationToken);
                
                setSslState(result.GetSslVerificationState());
                
                _logger.Debug($"[{logPrefix}] SSL Certificate validation for server '{address}' complete. Response: {JsonConvert.SerializeObject(result)}");
            }
            catch (Exception ex)
            {
                _logger.Error($"[{logPrefix}] SSL validation error: {ex.Message}", ex);
                // Any exception thrown by the URI builder or the verification service ends in the
                // Error state rather than propagating to the UI event.
                setSslState(SslVerificationState.Error);
            }
            finally
            {
                _sslCancellationTokenSource?.Dispose();
                _sslCancellationTokenSource = null;
            }
        }
    }
}
