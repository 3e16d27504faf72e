/*
 * Fetches the server's full list of performance counter definitions and turns each one into a
 * domain PerfCounterInfo. Get asks the managed entity model for the "perfCounter" property of the
 * performance manager object, takes the first result, and casts that property to the proxy counter
 * array. It then maps every element through the injected translator. The class keeps no state
 * beyond its collaborators, and it returns an empty list when no entity comes back.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GartaTro.vSphere.Client.BusinessObjects.Impl;
using GartaTro.vSphere.Client.DomainObjects;
using GartaTro.vSphere.Client.Translators;

namespace GartaTro.vSphere.Client.Models.Impl
{
    /// <summary>
    /// Model responsible for coordinating retrieval and translation of performance counter information.
    /// </summary>
    public class PerfCounterModel : IPerfCounterModel
    {
        /// <summary>
        /// Managed entity model
        /// </summary>
        private readonly IManagedEntityModel _managedEntityModel;
        /// <summary>
        /// Performance counter info translator
        /// </summary>
        private readonly IPerfCounterInfoTranslator _perfCounterInfoTranslator;
        /// <summary>
        /// Performance counter logger
        /// </summary>
        private readonly ILogger<PerfCounterModel> _logger;
        /// <summary>
        /// Initializes a new instance of the <see cref="PerfCounterModel" /> class.
        /// </summary>
        /// <param name="managedEntityModel">The managed entity model.</param>
        /// <param name="perfCounterInfoTranslator">Business to presentation transformation and vice versa.</param>
        /// <param name="logger"></param>
        public PerfCounterModel(IManagedEntityModel managedEntityModel, IPerfCounterInfoTranslator perfCounterInfoTranslator, ILogger<PerfCounterModel> logger)
        {
            _managedEntityModel = managedEntityModel;
            _perfCounterInfoTranslator = perfCounterInfoTranslator;
            _logger = logger;
        }
        /// <summary>
        /// Retrieves a list of performance counter information for the specified client session.
        /// </summary>
        /// <param name="clientSession">The client session for which to retrieve performance counter information</param>
        /// <returns>A list of performance counter information.</returns>
        public async Task<List<PerfCounterInfo>> Get(IClientSession clientSession)
        {
            _logger.LogInformation("Starting performance counter retrieval");

            // Requests only the perfCounter property of the object named PerfMgr. Each item in the
            // response is indexed by property name, which the code below relies on.
            var response = await _managedEntityModel.Get(clientSession, new PerformanceManagerDescriptor(), new[] { "PerfMgr" },
                new[] { "perfCounter" }, false);

            // Starts empty so that callers get an empty list rather than null when the lookup
            // finds nothing.
            var performanceCounters = new List<PerfCounterInfo>();

            // Only the first returned item is read, and any further items are ignored.
            var dictionaryItem = response.FirstOrDefault();

            if (dictionaryItem != null)
            {
                // The property value must be a proxy PerfCounterInfo array. Any other type makes
                // the cast throw InvalidCastException, and a null value makes Select throw
                // ArgumentNullException.
                performanceCounters = ((Proxy.PerfCounterInfo[])dictionaryItem["perfCounter"]).Select(perfCounterInfo =>
                {
                    return this._perfCounterInfoTranslator.Translate(perfCounterInfo);
                }).ToList();

                _logger.LogInformation("Retrieved and translated {CounterCount} performance counters", performanceCounters.Count);
            }
            else
            {
                _logger.LogWarning("Performance manager entity not found");
            }

            return performanceCounters;
        }
    }
}
