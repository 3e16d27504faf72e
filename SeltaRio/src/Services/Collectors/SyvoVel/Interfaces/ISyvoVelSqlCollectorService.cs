/*
 * Takes callbacks as a target name plus JSON text. It processes SQL gather options grouped by Guid
 * under a cancellation token.
 */
using GartaTro.AssetType.SqlServer.Performance;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace SeltaRio.Services.Collectors.SyvoVel.Interfaces
{
    public interface ISyvoVelSqlCollectorService
    {
        void HandleCallback(string target, string jsonPayload);
        Task ProcessInstances(IDictionary<Guid, List<SqlSyvoVelGatherOptions>> instances, CancellationToken token);
    }
}
