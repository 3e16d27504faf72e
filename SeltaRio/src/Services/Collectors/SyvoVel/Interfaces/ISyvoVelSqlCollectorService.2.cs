/*
 * Handles SQL collection. Callbacks arrive as a target name with a JSON payload, and
 * ProcessInstances works through gather options grouped by Guid, cancellable by token.
 */
using GartaTro.AssetType.SqlServer.Performance;
using System;
using System.Collections;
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
