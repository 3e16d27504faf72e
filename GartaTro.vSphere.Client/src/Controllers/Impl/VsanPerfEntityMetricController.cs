/*
 * Runs a storage cluster performance query spec for a session and returns the
 * VsanPerfEntityMetricCsv results from a lazily created model.
 */
using GartaTro.vSphere.Client.DomainObjects;
using GartaTro.vSphere.Client.DomainObjects.Impl;
using GartaTro.vSphere.Client.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GartaTro.vSphere.Client.Controllers.Impl
{
    public class VsanPerfEntityMetricController : IVsanPerfEntityMetricController
    {
        private readonly Lazy<IVsanPerfEntityMetricModel> _model;

        public VsanPerfEntityMetricController(IVSphereModelFactory vSphereModelFactory)
        {
            _model = new Lazy<IVsanPerfEntityMetricModel>(() => vSphereModelFactory.GetVsanPerfEntityMetricModel());
        }

        public async Task<List<VsanPerfEntityMetricCsv>> Get(IClientSession session, IVsanPerfQuerySpec vsanPerfQuerySpec)
        {
            if (session == null)
                throw new ArgumentNullException(nameof(session));
            if (vsanPerfQuerySpec == null)
                throw new ArgumentNullException(nameof(vsanPerfQuerySpec));

            // The null check runs first, so a null session gives ArgumentNullException. A session
            // of any other IClientSession type gives InvalidOperationException here, not the
            // InvalidCastException a plain cast would raise.
            if (!(session is ClientSession cs))
                throw new InvalidOperationException("Session must be a ClientSession instance.");

            return await _model.Value.Get(cs, vsanPerfQuerySpec);
        }
    }
}
