/*
 * Loads physical hosts and builds HostSystem domain objects enriched with data from other
 * services. Both GetList overloads fetch the same fixed property list, either for all hosts or for
 * the given IDs, and pass the raw dictionaries to Translate. Translate fetches license assignments
 * once, but only when the server reports the VirtualCenter API type. For each host with a config
 * property it calls the host translator, asks the performance provider model for the refresh rate,
 * collects vSAN disk canonical names, matches a license by host ID and parses the reserved memory.
 * Hosts without config are counted and skipped instead of failing the batch.
 */
namespace GartaTro.vSphere.Client.Models.Impl;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BusinessObjects.Impl;
using DomainObjects;
using Translators;
using System.Diagnostics;
using Microsoft.Extensions.Logging;
using Proxy;
using ManagedObjectReference = GartaTro.vSphere.Proxy.ManagedObjectReference;
using Facades;

 /// <summary>
 /// Implementation of the host system model.
 /// </summary>
public class HostSystemModel : IHostSystemModel
{
    private readonly IManagedEntityModel _managedEntityModel;
    private readonly IHostSystemTranslator _hostSystemTranslator;
    /// <summary>
    /// Used only when the service reports the VirtualCenter API type, so other API types get no
    /// license names.
    /// </summary>
    private readonly ILicenseAssignmentManagerLicenseAssignmentFacade _licenseAssignmentFacade;
    private readonly IClientSessionModel _clientSessionModel;
    /// <summary>
    /// Queried once per translated host, one await at a time, so a batch of N hosts makes N extra
    /// server calls in sequence.
    /// </summary>
    private readonly IPerfProviderSummaryModel _perfProviderSummaryModel;
    private readonly ILogger<HostSystemModel> _logger;
    
    // Optimized property list for host systems - includes vSAN disk mapping info
    private readonly string[] _hostSystemPropertyNames = 
    [
        "name", 
        "configStatus", 
        "config",
        "hardware", 
        "summary", 
        "runtime",
        "vm",
        "systemResources.config.memoryAllocation.reservation"
    ];

    public HostSystemModel
    (
        IManagedEntityModel managedEntityModel,
        IHostSystemTranslator hostSystemTranslator,
        ILicenseAssignmentManagerLicenseAssignmentFacade licenseAssignmentFacade,
        IClientSessionModel clientSessionModel,
        IPerfProviderSummaryModel perfProviderSummaryModel,
        ILogger<HostSystemModel> logger
    )
    {
        _managedEntityModel = managedEntityModel;
        _hostSystemTranslator = hostSystemTranslator;
        _licenseAssignmentFacade = licenseAssignmentFacade;
        _clientSessionModel = clientSessionModel;
        _perfProviderSummaryModel = perfProviderSummaryModel;
        _logger = logger;
    }

    /// <inheritdoc />
    public async Task<List<HostSystem>> GetList(IClientSession session)
    {
        _logger.LogInformation("Starting host system data retrieval");
        
        // The dotted reservation path in the property list passes validation only if some known
        // property name is a case-insensitive prefix of it. Translate reads the value back under
        // the same dotted key.
        var hostSystemManagedEntities = await _managedEntityModel.Get
        (
            session,
            new HostSystemDescriptor(),
            _hostSystemPropertyNames
        );
        
        _logger.LogInformation("Retrieved {HostCount} host system entities from vSphere", hostSystemManagedEntities.Count);

        return await Translate(session, hostSystemManagedEntities);
    }

    /// <inheritdoc />
    public async Task<List<HostSystem>> GetList(IClientSession session, string[] managedObjectIds)
    {
        // An empty array passes this check and is rejected further down by the managed entity
        // model with ArgumentException.
        if (managedObjectIds == null) throw new ArgumentNullException(nameof(managedObjectIds));
        
        _logger.LogInformation("Starting host system data retrieval for {HostCount} specific hosts", managedObjectIds.Length);
        
        var hostSystemManagedEntities = await _managedEntityModel.Get
        (
            session,
            new HostSystemDescriptor(),
            managedObjectIds,
            _hostSystemPropertyNames
        );
        
        _logger.LogInformation("Retrieved {HostCount} host system entities from vSphere", hostSystemManagedEntities.Count);

        return await Translate(session, hostSystemManagedEntities);
    }

    /// <summary>
    /// Translates raw VIM25 host system objects to domain model objects.
    /// </summary>
    /// <param name="session">The client session for API calls.</param>
    /// <param name="hostSystemManagedEntities">The raw VIM25 host system data.</param>
    /// <returns>A list of translated HostSystem objects.</returns>
    private async Task<List<HostSystem>> Translate
    (
        IClientSession session,
        List<Dictionary<string, object>> hostSystemManagedEntities
    )
    {
        var result = new List<HostSystem>();
        
        var stopwatch = Stopwatch.StartNew();
        
        // Get assigned licenses if this is vCenter
        var assignedLicenses = new List<LicenseAssignmentManagerLicenseAssignment>();
        // Service content is read once here and reused by the license check inside the loop, so
        // both checks see the same apiType.
        var serviceContent = _clientSessionModel.GetServiceContent(session);
            
        if (serviceContent.about.apiType == "VirtualCenter")
        {
            var vimPortType = _clientSessionModel.GetVimPort(session);
            // All assignments are fetched in a single call and then matched to hosts in memory
            // inside the loop.
            assignedLicenses.AddRange(await _licenseAssignmentFacade.Get(vimPortType));
            _logger.LogDebug("Retrieved {LicenseCount} assigned licenses from vCenter", assignedLicenses.Count);
        }

        var skippedCount = 0;
        
        foreach (var hostSystemManagedEntity in hostSystemManagedEntities)
        {
            // Skip if the host doesn't have config property.
            // Hosts in a critical state can have nothing but the connection state property.
            if (!hostSystemManagedEntity.ContainsKey("config"))
            {
                // The skipped host is left out of the result and counted, so the summary logs
                // after the loop can report it.
                _logger.LogWarning("Config object not found for Host Entity: {HostName}. Config Status: {ConfigStatus}. Ignoring this host.", 
                    hostSystemManagedEntity.GetValueOrDefault("name"), hostSystemManagedEntity.GetValueOrDefault("configStatus"));
                skippedCount++;
                continue;
            }

            var configInfo = (HostConfigInfo)hostSystemManagedEntity["config"];
            var hardwareInfo = (HostHardwareInfo)hostSystemManagedEntity["hardware"];
            var hostListSummary = (HostListSummary)hostSystemManagedEntity["summary"];
            var hostRuntimeInfo = (HostRuntimeInfo)hostSystemManagedEntity["runtime"];
            var vmReferences = (ManagedObjectReference[])hostSystemManagedEntity["vm"];
            var configStatus = hostSystemManagedEntity["configStatus"].ToString();
            var name = hostSystemManagedEntity["name"].ToString();
            // The reservation is taken as text and parsed further down. A value that does not
            // parse as a long leaves MemoryAllocationReservationMb as the translator set it.
            var memoryAllocationReservation = hostSystemManagedEntity["systemResources.config.memoryAllocation.reservation"].ToString();

            // Translate the basic host system
            var hostSystem = _hostSystemTranslator.Translate
            (
                name,
                configInfo!,
                hardwareInfo,
                hostListSummary,
                vmReferences,
                hostRuntimeInfo,
                configStatus!
            );
            
            // The lookup uses the ManagedObjectId set by the translator, so the translator has to
            // run before this call.
            var perfProviderSummary = await _perfProviderSummaryModel.Get(session, hostSystem.ManagedObjectId);
            hostSystem.RefreshRate = perfProviderSummary.RefreshRate;
            
            // Always starts as an empty list, so a host without vSAN config reports no disks
            // rather than null.
            hostSystem.VSanDisksCanonicalNames = [];
            // Add vSAN disk information
            if (configInfo.vsanHostConfig != null)
            {
                // Missing storage info or disk mappings turn into an empty loop. For one mapping
                // with one SSD and three other disks, four names are added with the SSD first.
                var diskMappings = configInfo.vsanHostConfig.storageInfo?.diskMapping ?? Array.Empty<VsanHostDiskMapping>();
                foreach (var diskMapping in diskMappings)
                {
                    // canonicalName is read from each disk, a HostScsiDisk and so a ScsiLun.
                    hostSystem.VSanDisksCanonicalNames.Add(diskMapping.ssd.canonicalName);
                    foreach (var nonSsd in diskMapping.nonSsd)
                    {
                        hostSystem.VSanDisksCanonicalNames.Add(nonSsd.canonicalName);
                    }
                }
            }
            
            // Set licensing information if available
            if (serviceContent.about.apiType == "VirtualCenter")
            {
                // Find returns the first assignment whose entityId equals the host ID; when
                // nothing matches, the name stays null.
                var assignedLicense = assignedLicenses.Find(assignedLicense => assignedLicense.entityId == hostSystem.ManagedObjectId);
                hostSystem.AssignedLicenseName = assignedLicense?.assignedLicense.name;
            }
            
            // For example, the text "2048" sets the reservation to 2048, while an empty or
            // non-numeric string is ignored.
            if (long.TryParse(memoryAllocationReservation, out var memoryReservation))
            {
                hostSystem.MemoryAllocationReservationMb = memoryReservation;
            }

            result.Add(hostSystem);
        }

        stopwatch.Stop();
        
        // Only log detailed performance for larger datasets
        if (hostSystemManagedEntities.Count > 50)
        {
            // As in the datastore model, the threshold is checked against the input count rather
            // than against the translated count.
            _logger.LogDebug("Translated {HostCount} host systems in {ElapsedMilliseconds}ms", 
                result.Count, stopwatch.ElapsedMilliseconds);
        }

        if (skippedCount > 0)
        {
            // This warning appears only when at least one host was skipped, while the information
            // line below reports both counts every time.
            _logger.LogWarning("Skipped {SkippedCount} hosts due to missing configuration data", skippedCount);
        }

        _logger.LogInformation("Host system translation completed. Translated: {TranslatedCount}, Skipped: {SkippedCount}", 
            result.Count, skippedCount);
        return result;
    }
}
