/*
 * Loads all folders for a concrete ClientSession as typed folder objects.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GartaTro.vSphere.Client.DomainObjects;
using GartaTro.vSphere.Client.DomainObjects.Impl;

namespace GartaTro.vSphere.Client.Models
{
    public interface IFolderModel
    {
        Task<List<Folder>> GetList(ClientSession session);
    }
}
