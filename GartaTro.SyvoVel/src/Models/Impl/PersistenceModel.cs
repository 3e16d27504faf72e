/*
 * Keeps temporary data for one collector session in three files, discovery, inventory and
 * performance, all reached through the file system facade. Each file name is built from a fixed
 * prefix, the kind of data and the session Uuid, so calls reach the same files only while that
 * Uuid stays the same. Discovery data is a JSON array of WmiInformation that is rewritten whole on
 * each add. Inventory text is saved whole, performance text is appended, and ClearAllData deletes
 * all three files.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.AssetType.Wmi.DataModel;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.SyvoVel.BusinessObjects;
using GartaTro.SyvoVel.Facades;

namespace GartaTro.SyvoVel.Models.Impl
{
  public class PersistenceModel : IPersistenceModel
  {
    private const string TemporaryDataFilenamePrefix = "GartaTro";
    private readonly IFileSystemFacade _fileSystemFacade;
    private readonly ICollectorSession _collectorSession;

    public PersistenceModel(IFileSystemFacade fileSystemFacade, ICollectorSession collectorSession)
    {
      _fileSystemFacade = fileSystemFacade;
      _collectorSession = collectorSession;
    }

    /// <summary>
    /// The new entry always goes first. A non-empty allServersData is taken as the full prior
    /// contents and the file is not read. Otherwise the stored array is read if the file exists.
    /// For example, with [A,B] on disk and null passed, adding C saves [C,A,B].
    /// </summary>
    public async Task AddServerData(WmiInformation wmiInformation, CancellationToken cancellationToken, List<WmiInformation> allServersData = null)
    {
      var updatedData = new List<WmiInformation> { wmiInformation };
      var discoveryTemporaryFilename = GetDiscoveryTemporaryFilePath();

      if (allServersData != null && allServersData.Any()) { updatedData.AddRange(allServersData); }
      else if (await _fileSystemFacade.FileExists(discoveryTemporaryFilename, cancellationToken)) { updatedData.AddRange(await _fileSystemFacade.GetData<WmiInformation[]>(discoveryTemporaryFilename, cancellationToken)); }

      await _fileSystemFacade.Save(discoveryTemporaryFilename, updatedData.ToArray(), cancellationToken, null, null, SerializationFormat.Json);
    }

    /// <summary>
    /// Reads the discovery file without checking that it exists, so callers check FileExists first,
    /// as ServerModel does.
    /// </summary>
    public async Task<List<WmiInformation>> GetAllServersData(CancellationToken cancellationToken) { return new List<WmiInformation>(await _fileSystemFacade.GetData<WmiInformation[]>(GetDiscoveryTemporaryFilePath(), cancellationToken)); }

    public async Task ClearAllData(CancellationToken cancellationToken)
    {
      await _fileSystemFacade.Delete(GetDiscoveryTemporaryFilePath(), cancellationToken);
      await _fileSystemFacade.Delete(GetInventoryTemporaryFilePath(), cancellationToken);
      await _fileSystemFacade.Delete(GetPerformanceTemporaryFilePath(), cancellationToken);
    }

    public async Task SaveInventoryData(string inventoryDataText, CancellationToken cancellationToken) { await _fileSystemFacade.Save(GetInventoryTemporaryFilePath(), inventoryDataText, cancellationToken, null, null, SerializationFormat.Json); }

    public async Task AppendPerformanceData(string performanceDataText, CancellationToken cancellationToken)
    {
      var indentedPayload = performanceDataText;
      // Only the first write strips leading newlines, so the file does not start with a blank
      // line. Later appends keep them as separators, so "\n{x}" is written as "{x}" only when the
      // file is new.
      if (!await _fileSystemFacade.FileExists(GetPerformanceTemporaryFilePath(), cancellationToken))
      {
        indentedPayload = indentedPayload.TrimStart('\n');
      }

      await _fileSystemFacade.AppendText(GetPerformanceTemporaryFilePath(), indentedPayload, cancellationToken);
    }

    /// <summary>
    /// The paths have no directory part. A Uuid of "abc" gives "GartaTro_Discovery_abc".
    /// </summary>
    public string GetDiscoveryTemporaryFilePath() => TemporaryDataFilenamePrefix + "_Discovery_" + _collectorSession.Uuid;
    public string GetInventoryTemporaryFilePath() => TemporaryDataFilenamePrefix + "_Inventory_" + _collectorSession.Uuid;
    public string GetPerformanceTemporaryFilePath() => TemporaryDataFilenamePrefix + "_Performance_" + _collectorSession.Uuid;
  }
}
