/*
 * Sends a collection project to the collector API. StartCollectionProject returns a string, and
 * each of the other three calls takes a collectorRunSessionId string. Inventory data is sent as
 * one PLog with the run name, project name and duration. Performance data is sent as a list of
 * BaseEntry. Both publish calls carry a uint checkpoint.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.SyvoVel.BusinessObjects;
using GartaTro.SyvoVel.DataContracts.Siokit;
using GartaTro.SyvoVel.DataContracts.Siokit.BaseClasses;
using GartaTro.SyvoVel.DomainObjects;
using Newtonsoft.Json.Linq;

namespace GartaTro.SyvoVel.Models
{
    public interface ICollectorApiModel
    {
        Task<string> StartCollectionProject(DateTime startTime, CancellationToken cancellationToken);

        Task PublishInventoryData(
            PLog inventoryData,
            uint checkpoint,
            string collectorRunSessionId,
            string collectorRunName,
            string projectName,
            TimeSpan collectionRunDuration,
            CancellationToken cancellationToken);

        Task PublishPerformanceData(
            List<BaseEntry> entriesToPublish, 
            uint checkpoint,
            string collectorRunSessionId,
            CancellationToken cancellationToken);

        /// <summary>
        /// userClosed tells the API whether the user ended the run.
        /// </summary>
        Task EndCollectionProject(string collectorRunSessionId, bool userClosed, CancellationToken cancellationToken);
    }
}
