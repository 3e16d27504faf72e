/*
 * Executes a performance query spec for a session and returns the entity metric results.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GartaTro.vSphere.Client.DomainObjects;

namespace GartaTro.vSphere.Client.Models
{
    public interface IPerfEntityMetricModel
    {
        Task<List<PerfEntityMetric>> Get(IClientSession session, IPerfQuerySpec perfQuerySpec);
    }
}
