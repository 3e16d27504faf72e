/*
 * Checks that the Rubrik connector can log in, and turns any login failure into a
 * RubrikConnectionException that keeps the original error as its inner exception.
 */
using GartaTro.Collector.Rubrik;
using GartaTro.AssetType.Rubrik.Exceptions;
using GartaTro.AssetType.Rubrik.Interfaces;
using GartaTro.Collector.Common;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.AssetType.Rubrik.Collector
{
    /// <inheritdoc />
    public class RubrikValidator : IRubrikValidator
    {
        private readonly IRubrikConnector _rubrikConnector;

        private ITrace Trace { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RubrikValidator"/> class.
        /// </summary>
        /// <param name="rubrikConnector">the rubrik connector.</param>
        /// <param name="traceLog">the trace log.</param>
        public RubrikValidator(IRubrikConnector rubrikConnector, ITrace traceLog)
        {
            _rubrikConnector = rubrikConnector;
            // Traces from this class are tagged with the context name "RubrikCollector", not with
            // the class name.
            Trace = new ContextLogger(traceLog, "RubrikCollector");
            Trace.Debug("RubrikConnector started");
        }

        /// <inheritdoc />
        public async Task ValidateCredentials(CancellationToken cancellationToken)
        {
            try
            {
                await _rubrikConnector.LoginAsync(cancellationToken);
            }
            catch (Exception exception)
            {
                // Every exception from LoginAsync is rethrown as RubrikConnectionException,
                // including cancellation, so callers cannot tell a cancelled login from a failed
                // one by exception type.
                throw new RubrikConnectionException("Cannot connect to the host machine.", exception);
            }
        }
    }
}
