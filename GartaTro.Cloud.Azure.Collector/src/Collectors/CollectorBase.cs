using System;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Cloud.Azure.Collector.Clients;
using GartaTro.Cloud.Azure.Collector.Model;
using GartaTro.Cloud.Azure.Collector.Utilities;
using GartaTro.Cloud.Azure.Collector.Utilities.Logging;
using Microsoft.Rest;
using Microsoft.Rest.Azure.Authentication;

namespace GartaTro.Cloud.Azure.Collector.Collectors
{
    /// <summary>
    /// Base for one kind's collector: it owns one Resource Manager client (made on first use,
    /// disposed with the collector) and fills a new response on each call.
    /// </summary>
    public abstract class CollectorBase<TClient, TResponse> : ICollector
        where TClient : class, IDisposable
        where TResponse : CollectorResponseBase
    {
        private readonly Lazy<TClient> _client;

        protected CollectorBase(Config config,
                                ILogger logger,
                                IAzureClientFactory clientFactory,
                                Func<IAzureClientFactory, TClient> createClient)
        {
            Guard.ArgumentIsNotNull(config, nameof(config));
            Guard.ArgumentIsNotNull(logger, nameof(logger));
            Guard.ArgumentIsNotNull(clientFactory, nameof(clientFactory));

            Logger = logger;
            _client = new Lazy<TClient>(() => createClient(clientFactory));
        }

        public abstract ResourceGroup ResourceGroup { get; }

        protected ILogger Logger { get; }

        protected TClient Client => _client.Value;

        protected abstract TResponse NewResponse();

        protected abstract Task CollectAsync(TResponse response, CancellationToken cancellationToken);

        /// <summary>
        /// An error answer from Resource Manager (no permission for the kind, provider not
        /// registered...; each service's client throws its own RestException type) is logged and
        /// marks the kind Error, keeping what was gathered before it; the other kinds go on. A
        /// failed sign-in or any other exception (network) ends the collection.
        /// </summary>
        public async Task<CollectorResponseBase> InvokeAsync(CancellationToken cancellationToken)
        {
            using (var loggerScope = new LoggerScope(Logger, LogLevel.Info, "Collecting " + ResourceGroup.Description))
            {
                var response = NewResponse();
                try
                {
                    await CollectAsync(response, cancellationToken).ConfigureAwait(false);
                }
                catch (RestException ex) when (!(ex is AuthenticationException))
                {
                    Logger.Log(LogLevel.Error, $"Collecting {ResourceGroup.Description} failed: {ex.Message}");
                    Logger.Log(LogLevel.Debug, ex);
                    response.Status = StatusType.Error;
                }
                loggerScope.Completed(response.TotalItems);
                return response;
            }
        }

        public void Dispose()
        {
            if (_client.IsValueCreated)
            {
                _client.Value.Dispose();
            }
        }
    }
}
