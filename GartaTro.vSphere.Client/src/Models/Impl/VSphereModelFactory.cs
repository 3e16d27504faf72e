/*
 * Hands out model instances from a service provider built from the supplied collection. The
 * provider is created by a Lazy on the first Get call, not in the constructor, so constructing the
 * factory costs nothing. Every Get method resolves its interface from that single provider, and
 * with the registrations above each call yields a new instance. Dispose releases the provider only
 * if it was ever built.
 */
using System;
using GartaTro.vSphere.Client.Controllers;
using GartaTro.vSphere.Client.Controllers.Impl;
using GartaTro.vSphere.Client.DomainObjects;
using GartaTro.vSphere.Client.Infrastructure;
using GartaTro.vSphere.Client.Translators;
using GartaTro.vSphere.Client.Translators.Impl;
using Microsoft.Extensions.DependencyInjection;

namespace GartaTro.vSphere.Client.Models.Impl
{
    public sealed class VSphereModelFactory : IVSphereModelFactory, IDisposable
    {
        /// <summary>
        /// Holds the inner provider; Lazy's default thread-safe mode builds it exactly once, even
        /// when several threads make their first Get call together.
        /// </summary>
        private readonly Lazy<IServiceProvider> _vSphereProvider;

        /// <summary>
        /// The lambda captures the collection itself, so registrations added to it before the first
        /// Get call are still included in the provider.
        /// </summary>
        public VSphereModelFactory(IServiceCollection serviceCollection)
        {
            if (serviceCollection == null)
                throw new ArgumentNullException(nameof(serviceCollection));

            this._vSphereProvider = new Lazy<IServiceProvider>(() => serviceCollection.BuildServiceProvider());
        }

        #region Service Models
        
        /// <summary>
        /// GetRequiredService throws InvalidOperationException when the interface is not registered
        /// in the inner collection, instead of returning null.
        /// </summary>
        public IClientSessionModel GetClientSessionModel() =>
            this._vSphereProvider.Value.GetRequiredService<IClientSessionModel>();

        public IServiceContentModel GetServiceContentModel() =>
            this._vSphereProvider.Value.GetRequiredService<IServiceContentModel>();

        #endregion Service Models

        #region Compute Resource Models

        public IHostSystemModel GetHostSystemModel() =>
            this._vSphereProvider.Value.GetRequiredService<IHostSystemModel>();

        public IVirtualMachineModel GetVirtualMachineModel() =>
            this._vSphereProvider.Value.GetRequiredService<IVirtualMachineModel>();

        #endregion Compute Resource Models

        #region Inventory Models

        public IDatacenterModel GetDatacenterModel() =>
            this._vSphereProvider.Value.GetRequiredService<IDatacenterModel>();

        public IDatastoreModel GetDatastoreModel() =>
            this._vSphereProvider.Value.GetRequiredService<IDatastoreModel>();

        public IComputeResourceModel GetComputeResourceModel() =>
            this._vSphereProvider.Value.GetRequiredService<IComputeResourceModel>();
        
        public IClusterComputeResourceModel GetClusterComputeResourceModel() =>
            this._vSphereProvider.Value.GetRequiredService<IClusterComputeResourceModel>();
        
        public IFolderModel GetFolderModel() =>
            this._vSphereProvider.Value.GetRequiredService<IFolderModel>();
        
        public IManagedEntityModel GetManagedEntityModel() =>
            this._vSphereProvider.Value.GetRequiredService<IManagedEntityModel>();

        #endregion Inventory Models

        #region Data Retrieval Model

        public IObjectContentModel GetObjectContentModel() =>
            this._vSphereProvider.Value.GetRequiredService<IObjectContentModel>();

        public IPropertyFilterSpecModel GetPropertyFilterSpecModel() =>
            this._vSphereProvider.Value.GetRequiredService<IPropertyFilterSpecModel>();

        public IVSphereSdkModel GetVSphereSdkModel() =>
            this._vSphereProvider.Value.GetRequiredService<IVSphereSdkModel>();

        #endregion Data Retrieval Model

        #region Performance Model

        public IPerfMetricIdModel GetPerfMetricIdModel() =>
            this._vSphereProvider.Value.GetRequiredService<IPerfMetricIdModel>();

        public IPerfCounterModel GetPerfCounterModel() =>
            this._vSphereProvider.Value.GetRequiredService<IPerfCounterModel>();

        public IPerfQuerySpecModel GetPerfQuerySpecModel() =>
            this._vSphereProvider.Value.GetRequiredService<IPerfQuerySpecModel>();

        public IPerfEntityMetricModel GetPerfEntityMetricModel() =>
            this._vSphereProvider.Value.GetRequiredService<IPerfEntityMetricModel>();

        public IVsanPerfQuerySpecModel GetVsanPerfQuerySpecModel() =>
            this._vSphereProvider.Value.GetRequiredService<IVsanPerfQuerySpecModel>();

        public IVsanPerfEntityMetricModel GetVsanPerfEntityMetricModel() =>
            this._vSphereProvider.Value.GetRequiredService<IVsanPerfEntityMetricModel>();

        #endregion Performance Model

        #region IDisposable Support
        
        /// <summary>
        /// Checking IsValueCreated first means disposing an unused factory does not build a
        /// provider just to dispose it. Disposing the provider also disposes any disposable
        /// transients it created. A Get call after Dispose fails because the provider is already
        /// disposed.
        /// </summary>
        public void Dispose()
        {
            if (this._vSphereProvider.IsValueCreated && (this._vSphereProvider.Value as IDisposable) != null)
            {
                (this._vSphereProvider.Value as IDisposable)?.Dispose();
            }
        }

        #endregion IDisposable Support
    }
}
