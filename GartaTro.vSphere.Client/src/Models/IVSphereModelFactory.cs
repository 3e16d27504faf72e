/*
 * Hands out one model per area: sessions, service content, each inventory type, generic entity and
 * property queries, SDK checks, and performance and vSAN metrics. Because the factory is
 * IDisposable, the caller that owns it disposes of it when done.
 */
using System;

namespace GartaTro.vSphere.Client.Models
{
    public interface IVSphereModelFactory : IDisposable
    {
        /// <summary>
        /// Other models take the session returned by this model's Login, so this model is normally
        /// used first.
        /// </summary>
        IClientSessionModel GetClientSessionModel();
        IServiceContentModel GetServiceContentModel();
        IHostSystemModel GetHostSystemModel();
        IVirtualMachineModel GetVirtualMachineModel();
        IDatacenterModel GetDatacenterModel();
        IDatastoreModel GetDatastoreModel();
        IComputeResourceModel GetComputeResourceModel();
        IClusterComputeResourceModel GetClusterComputeResourceModel();
        IFolderModel GetFolderModel();
        IManagedEntityModel GetManagedEntityModel();
        IObjectContentModel GetObjectContentModel();
        IPropertyFilterSpecModel GetPropertyFilterSpecModel();
        IVSphereSdkModel GetVSphereSdkModel();
        IPerfMetricIdModel GetPerfMetricIdModel();
        IPerfCounterModel GetPerfCounterModel();
        IPerfQuerySpecModel GetPerfQuerySpecModel();
        IPerfEntityMetricModel GetPerfEntityMetricModel();
        IVsanPerfQuerySpecModel GetVsanPerfQuerySpecModel();
        IVsanPerfEntityMetricModel GetVsanPerfEntityMetricModel();
    }
}
