/*
 * Checks credentials by attempting a login through the shared connector. It returns true on
 * success and never returns false, because any failure, cancellation included, is rethrown as
 * CohesityConnectionException.
 */
using GartaTro.AssetType.Cohesity.Exceptions;
using GartaTro.AssetType.Cohesity.Interfaces;
using GartaTro.Collector.Cohesity.Connector;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.AssetType.Cohesity.Collector
{
    /// <summary>
    /// Used to connect to Cohesity.
    /// </summary>
    public class CohesityValidator : ICohesityValidator
    {
        private readonly ICohesityConnector _cohesityConnector;

        private ITrace Trace { get; }

        public CohesityValidator(ICohesityConnector cohesityConnector, ITrace trace)
        {
            _cohesityConnector = cohesityConnector;
            // The trace context is named "CohesityCollector", so entries from this validator
            // appear under that name.
            Trace = new ContextLogger(trace, "CohesityCollector");
            Trace.Debug("CohesityConnector started");
        }

        /// <summary>
        /// Used to validate the credential.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token to stop the operation.</param>
        /// <returns></returns>
        public async Task<bool> ValidateCredentials(CancellationToken cancellationToken)
        {
            try
            {
                await _cohesityConnector.LoginAsync(cancellationToken);
                return true;
            }
            catch (Exception ex)
            {
                // The original error is kept as the inner exception, so details from the login are
                // not lost.
                throw new CohesityConnectionException("Cannot connect to the host machine.", ex);
            }
        }
    }
}
