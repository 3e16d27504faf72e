/*
 * Turns collected data into collector service requests and sends them through the injected facade,
 * holding no state beyond its three collaborators. A run starts a session to get its id, publishes
 * inventory or performance data tagged with that id and a caller-supplied checkpoint, then ends
 * the session. Inventory is wrapped in a discovery-complete record with timing and naming details,
 * while performance entries are converted whole by the data type translator.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.SyvoVel.CollectorApiService;
using GartaTro.SyvoVel.DataContracts.Siokit.BaseClasses;
using GartaTro.SyvoVel.Facades;
using GartaTro.SyvoVel.DataContracts.Siokit;
using System;
using GartaTro.SyvoVel.Translators;

namespace GartaTro.SyvoVel.Models.Impl
{
    /// <summary>
    /// Wraps the collector service calls: start a session, send inventory and performance data
    /// under a checkpoint, and end the session.
    /// </summary>
    public class CollectorApiModel : ICollectorApiModel
    {
        private readonly ICollectorApiFacade _collectorApiFacade;
        private readonly IServerTypeTranslator _serverTypeTranslator;
        private readonly IDPackDataTypeTranslator _valdafenDataTypeTranslator;

        public CollectorApiModel(ICollectorApiFacade collectorApiFacade, IServerTypeTranslator serverTypeTranslator, IDPackDataTypeTranslator valdafenDataTypeTranslator)
        {
            _collectorApiFacade = collectorApiFacade;
            _serverTypeTranslator = serverTypeTranslator;
            _valdafenDataTypeTranslator = valdafenDataTypeTranslator;
        }

        public async Task<string> StartCollectionProject(DateTime startTime, CancellationToken cancellationToken)
        {
            var response = await _collectorApiFacade.StartCollectorRunSession(startTime, cancellationToken);
            // The returned session id must be passed to every later publish and end call.
            return response.crsid;
        }

        public async Task PublishInventoryData(PLog inventoryData, uint checkpoint, string collectorRunSessionId, string collectorRunName, string projectName, TimeSpan collectionRunDuration, CancellationToken cancellationToken)
        {
            // Timestamp is UTC while utcOffsetMinutes records the local zone, so an offset of
            // UTC+05:30 gives 330. The duration is split into whole hours plus the minutes
            // component, so 2h 45m 30s sends 2 and 45 and drops the seconds. A run of 1 day 3h 10m
            // sends 27 and 10.
            var request = new CollectorRunSessionDataRequest
            {
                CollectorRunSessionData = new CollectorRunSessionData
                {
                    checkpoint = checkpoint,
                    crsid = collectorRunSessionId,
                    Data = new ValdafenDataType
                    {
                        DiscoveryComplete = new DiscoveryCompleteType
                        {
                            timestamp = DateTime.UtcNow,
                            utcOffsetMinutes = (int)DateTimeOffset.Now.Offset.TotalMinutes,
                            durationHours = (int)collectionRunDuration.TotalHours,
                            durationMinutes = collectionRunDuration.Minutes,
                            collectorRunName = collectorRunName,
                            projectName = projectName,
                            Server = _serverTypeTranslator.Translate(inventoryData)
                        }
                    }
                }
            };

            // Any exception from the facade call propagates to the caller unchanged, so a failed
            // publish is not retried here.
            await _collectorApiFacade.CollectorRunSessionData(request, cancellationToken);
        }

        public async Task PublishPerformanceData(List<BaseEntry> entriesToPublish, uint checkpoint, string collectorRunSessionId, CancellationToken cancellationToken)
        {
            // Unlike inventory publishing, the whole data payload comes from the translator, with
            // no discovery timing or run names added.
            var request = new CollectorRunSessionDataRequest
            {
                CollectorRunSessionData = new CollectorRunSessionData
                {
                    checkpoint = checkpoint,
                    crsid = collectorRunSessionId,
                    Data = _valdafenDataTypeTranslator.Translate(entriesToPublish)
                }
            };

            await _collectorApiFacade.CollectorRunSessionData(request, cancellationToken);
        }

        public async Task EndCollectionProject(string collectorRunSessionId, bool userClosed, CancellationToken cancellationToken)
        {
            // The userClosed flag is passed through unchanged, so the service can tell a
            // user-closed session from any other end.
            var request = new EndCollectorRunSessionRequest
            {
                EndCollectorRunSession = new EndCollectorRunSession
                {
                    crsid = collectorRunSessionId,
                    UserClosed = userClosed
                }
            };

            await _collectorApiFacade.EndCollectorRunSession(request, cancellationToken);
        }
    }
}
