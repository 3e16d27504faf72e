/*
 * Gives SSL-checked connection screens a shared base. Subclasses supply the server address, a URL
 * format, a log prefix, and how to read and store their verification state, and the base feeds
 * these to a SslVerificationHandler when the address field loses focus. The handler is created
 * once in the constructor and reused for every check. It receives the state setter and the URI
 * builder as delegates, so it can record a new state and build the check URI itself.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using SeltaRio.Controllers.Windows.Interfaces;
using SeltaRio.Utility.Enums;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;

namespace SeltaRio.Services.Windows.Base
{
    /// <summary>
    /// Base class for SSL verification 
    /// </summary>
    [SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "To prevent breaking any inheritors we are going to leave the controller")]
    public abstract class SslConnectionServiceBase<TController, TViewModel> : ServiceBase<TController, TViewModel>
    {
        private readonly SslVerificationHandler _sslVerificationHandler;
        private readonly ISslVerificationService _sslVerificationService;
        protected readonly ITrace _logger;

        /// <summary>
        /// Gets the log prefix text for the extended collector specific collector type
        /// </summary>
        protected abstract string LogPrefix { get; }

        /// <summary>
        /// Gets the tookit specific SSL verification url
        /// </summary>
        protected abstract string SslVerificationUrl { get; }

        /// <summary>
        /// Gets the specific toolkit server address to use for communication
        /// </summary>
        /// <returns>The specified server address</returns>
        protected abstract string GetAddress();
        /// <summary>
        /// Determines whether the toolkit endpoint has changed
        /// </summary>
        /// <returns>True if the endpoint changed; otherwise, false</returns>
        protected abstract bool HasEndpointChanged();

        /// <summary>
        /// Gets the toolkit specific SSL verification state
        /// </summary>
        /// <returns>The SSL verification state</returns>
        protected abstract SslVerificationState GetSslVerificationState();

        /// <summary>
        /// Sets the toolkit specific SSL verification state
        /// </summary>
        /// <param name="state">The SSL verification state to set for the collector</param>
        protected abstract void SetSslVerificationState(SslVerificationState state);

        /// <summary>
        /// Initializes a new instance of the <see cref="SslConnectionServiceBase{TController, TViewModel}"/> class.
        /// </summary>
        /// <param name="controller">The controller object</param>
        /// <exception cref="ArgumentNullException">
        /// Thrown when controller, sslVerificationService or logger are <c>null</c>
        /// </exception>
        protected SslConnectionServiceBase( TController controller, ISslVerificationService sslVerificationService, ITrace logger) : base(controller)
        {
            // Rejects null arguments before the handler is built, so the handler never receives a
            // null service or logger.
            Enforce.NotNull(controller, nameof(controller));
            Enforce.NotNull(sslVerificationService, nameof(sslVerificationService));
            Enforce.NotNull(logger, nameof(logger));
            _sslVerificationService = sslVerificationService;
            _logger = logger;
            _sslVerificationHandler = new SslVerificationHandler(sslVerificationService, logger); 
        }
        
        /// <summary>
        /// Builds the SSL verification uri for the collector
        /// </summary>
        /// <returns>The uri for the SSL verification check</returns>
        protected virtual Uri BuildSslVerificationUri()
        {
            // SslVerificationUrl is used as a composite format string whose {0} slot receives the
            // current address; the Uri constructor throws UriFormatException if the result is not
            // a valid absolute URI. Subclasses may override this to build the URI another way.
            return new Uri(string.Format(SslVerificationUrl, GetAddress()));
        }

        /// <summary>
        /// Handles when the tookit server address loses focus
        /// </summary>
        /// <returns>An asynchronous task</returns>
        protected async Task OnServerAddressLostFocus()
        {
            // The address, the changed-endpoint flag and the current state are read now, before
            // the handler runs. The URI builder is passed as a method group, so it runs only when
            // the handler calls it.
            await _sslVerificationHandler.HandleServerAddressLostFocus(
                    LogPrefix,
                    GetAddress(),
                    HasEndpointChanged(),
                    GetSslVerificationState(),
                    SetSslVerificationState,
                    BuildSslVerificationUri);
        }
    }
}
