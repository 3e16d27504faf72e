/*
 * Returns the performance counter definitions available through a session.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GartaTro.vSphere.Client.DomainObjects;

namespace GartaTro.vSphere.Client.Models
{
    public interface IPerfCounterModel
    {
        Task<List<PerfCounterInfo>> Get(IClientSession clientSession);
    }
}
