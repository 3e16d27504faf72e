using GartaTro.vSphere.Client.DomainObjects;
using GartaTro.vSphere.Client.DomainObjects.Impl;
using GartaTro.vSphere.Client.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GartaTro.vSphere.Client.Controllers.Impl
{
    public class PerfEntityMetricController : IPerfEntityMetricController
    {
        private readonly Lazy<IPerfEntityMetricModel> _model;

        public PerfEntityMetricController(IVSphereModelFactory vSphereModelFactory)
        {
            _model = new Lazy<IPerfEntityMetricModel>(() => vSphereModelFactory.GetPerfEntityMetricModel());
        }

        public async Task<List<PerfEntityMetric>> Get(IClientSession session, IPerfQuerySpec perfQuerySpec)
        {
            if (session == null)
                throw new ArgumentNullException(nameof(session));
            if (perfQuerySpec == null)
                throw new ArgumentNullException(nameof(perfQuerySpec));

            return await _model.Value.Get((ClientSession)session, perfQuerySpec);
        }
    }
}
