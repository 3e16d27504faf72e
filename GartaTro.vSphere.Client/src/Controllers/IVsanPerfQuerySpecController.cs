/*
 * Builds a vSAN query spec from a cluster id and a vSAN node UUID, with an optional time window.
 */
using System;
using GartaTro.vSphere.Client.DomainObjects;

namespace GartaTro.vSphere.Client.Controllers
{
    public interface IVsanPerfQuerySpecController
    {
        IVsanPerfQuerySpec Get(string clusterManagedObjectId, string vsanNodeUuid, DateTime? startTime = default, DateTime? endTime = default);
    }
}
