/*
 * Loads datastores from the server and turns them into Datastore domain objects. Both GetList
 * overloads ask the managed entity model for the same four properties. One overload gets every
 * datastore and the other gets only the given IDs. Both then share Translate, which casts each raw
 * property dictionary to its proxy types and hands them to the datastore translator. Counts are
 * logged before and after translation, and timing is logged only for large batches.
 */
namespace GartaTro.vSphere.Client.Models.Impl;

using System.Collections.Generic;
using System.Threading.Tasks;
using GartaTro.vSphere.Client.BusinessObjects.Impl;
using GartaTro.vSphere.Client.DomainObjects;
using GartaTro.vSphere.Client.DomainObjects.Impl;
using GartaTro.vSphere.Client.Translators;
using System.Linq;
using System.Diagnostics;
using Microsoft.Extensions.Logging;
using System;
using GartaTro.vSphere.Proxy;
using ManagedObjectReference = GartaTro.vSphere.Proxy.ManagedObjectReference;

 /// <summary>
 /// Implementation of the data store model.
 /// </summary>
public class DatastoreModel : IDatastoreModel
{
    private readonly IManagedEntityModel _managedEntityModel;
    private readonly IDatastoreTranslator _translator;
    private readonly ILogger<DatastoreModel> _logger;

    public DatastoreModel
    (
        IManagedEntityModel managedEntityModel,
        IDatastoreTranslator translator,
        ILogger<DatastoreModel> logger
    )
    {
        _managedEntityModel = managedEntityModel;
        _translator = translator;
        _logger = logger;
    }

    /// <inheritdoc />
    public async Task<List<Datastore>> GetList(ClientSession session)
    {
        // The four property names requested below are the only keys Translate reads, so a new cast
        // there needs its name added to both lists. A name the descriptor does not know makes the
        // fetch throw ArgumentException before any request is sent.
        _logger.LogInformation("Starting datastore data retrieval");
        // Retrieve all datastore entities
        var datastoreManagedEntities = await _managedEntityModel.Get(session, new DatastoreDescriptor(),
        [
            "host",
            "info",
            "vm",
            "summary"
        ]);
        _logger.LogInformation("Retrieved {DatastoreCount} datastore entities from vSphere", datastoreManagedEntities.Count);
        // Use core translation logic
        return Translate(datastoreManagedEntities);
    }

    /// <inheritdoc />
    public async Task<List<Datastore>> GetList(ClientSession session, string[] managedObjectIds)
    {
        // An empty array passes this check but is then rejected with ArgumentException by the
        // ID-based Get of the managed entity model.
        if (managedObjectIds == null) throw new ArgumentNullException(nameof(managedObjectIds));
        _logger.LogInformation("Starting datastore data retrieval for {DatastoreCount} specific datastores", managedObjectIds.Length);
        // Retrieve specific datastore entities
        var datastoreManagedEntities = await _managedEntityModel.Get(session, new DatastoreDescriptor(), managedObjectIds,
        [
            "host",
            "info",
            "vm",
            "summary"
        ]);
        _logger.LogInformation("Retrieved {DatastoreCount} datastore entities from vSphere", datastoreManagedEntities.Count);
        // Use core translation logic
        return Translate(datastoreManagedEntities);
    }

    /// <summary>
    /// Translates raw VIM25 datastore objects to domain model objects.
    /// </summary>
    /// <param name="datastoreManagedEntities">The raw VIM25 datastore data.</param>
    /// <returns>A list of translated Datastore objects.</returns>
    private List<Datastore> Translate(List<Dictionary<string, object>> datastoreManagedEntities)
    {
        var translatedDatastores = new List<Datastore>();
        
        var stopwatch = Stopwatch.StartNew();
        foreach (var entity in datastoreManagedEntities)
        {
            // A missing key throws KeyNotFoundException and a value of another proxy type throws
            // InvalidCastException, so one bad entity aborts the whole list.
            var summary = (DatastoreSummary)entity["summary"];
            var info = (DatastoreInfo)entity["info"];
            var hosts = (DatastoreHostMount[])entity["host"];
            var vms = (ManagedObjectReference[])entity["vm"];

            // The translator takes the VM references before the host mounts, which is the reverse
            // of the order in which the casts above are read.
            var datastore = _translator.Translate(summary, info, vms, hosts);
            translatedDatastores.Add(datastore);
        }
        stopwatch.Stop();
        
        // Only log detailed performance for larger datasets
        if (datastoreManagedEntities.Count > 50)
        {
            // The threshold compares the input count, so 51 entities log their timing and 50 do
            // not.
            _logger.LogDebug("Translated {DatastoreCount} datastores in {ElapsedMilliseconds}ms", 
                translatedDatastores.Count, stopwatch.ElapsedMilliseconds);
        }

        _logger.LogInformation("Datastore translation completed. Translated: {TranslatedCount}", translatedDatastores.Count);
        return translatedDatastores;
    }
}
