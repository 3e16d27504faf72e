/*
 * Runs a vSAN performance query for a concrete ClientSession and returns metric results whose
 * series are CSV values.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GartaTro.vSphere.Client.DomainObjects;
using GartaTro.vSphere.Client.DomainObjects.Impl;

namespace GartaTro.vSphere.Client.Models
{
    public interface IVsanPerfEntityMetricModel
    {
        Task<List<VsanPerfEntityMetricCsv>> Get(ClientSession session, IVsanPerfQuerySpec vsanPerfQuerySpec);
    }
}
