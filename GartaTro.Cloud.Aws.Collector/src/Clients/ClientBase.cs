/*
 * Abstract base for disposable types that need a logger, routing public disposal into a cleanup
 * method each subclass implements.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using GartaTro.Cloud.Aws.Collector.Utilities;
using GartaTro.Cloud.Aws.Collector.Utilities.Logging;

namespace GartaTro.Cloud.Aws.Collector.Clients
{
    [ExcludeFromCodeCoverage]
    public abstract class ClientBase : IDisposable
    {
        protected abstract void Dispose(bool disposing);

        protected ClientBase(ILogger logger)
        {
            Guard.ArgumentIsNotNull(logger, nameof(logger));

            Logger = logger;
        }

        protected ILogger Logger { get; }

        public void Dispose()
        {
            // True marks an explicit dispose call, as opposed to finalization.
            Dispose(true);
            // Cleanup has already run, so finalization is skipped.
            GC.SuppressFinalize(this);
        }
    }
}
