/*
 * Runs a vSAN performance query and returns the results as metric objects whose series are CSV
 * values.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GartaTro.vSphere.Client.DomainObjects;

namespace GartaTro.vSphere.Client.Controllers
{
    public interface IVsanPerfEntityMetricController
    {
        Task<List<VsanPerfEntityMetricCsv>> Get(IClientSession session, IVsanPerfQuerySpec vsanPerfQuerySpec);
    }
}
