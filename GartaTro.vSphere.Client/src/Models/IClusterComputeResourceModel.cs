/*
 * Loads the clusters for a concrete ClientSession and returns them as typed cluster objects.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GartaTro.vSphere.Client.DomainObjects;
using GartaTro.vSphere.Client.DomainObjects.Impl;

namespace GartaTro.vSphere.Client.Models
{
    public interface IClusterComputeResourceModel
    {
        Task<List<ClusterComputeResource>> GetList(ClientSession session);
    }
}
