/*
 * Runs a performance query described by a query spec and returns the entity metric results.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GartaTro.vSphere.Client.DomainObjects;

namespace GartaTro.vSphere.Client.Controllers
{
    public interface IPerfEntityMetricController
    {
        Task<List<PerfEntityMetric>> Get(IClientSession session, IPerfQuerySpec perfQuerySpec);
    }
}
