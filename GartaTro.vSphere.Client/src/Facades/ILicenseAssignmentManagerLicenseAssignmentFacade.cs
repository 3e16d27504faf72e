/*
 * Reads license assignments through a service port: either all of them, or the one for a single
 * managed object id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GartaTro.vSphere.Proxy;

namespace GartaTro.vSphere.Client.Facades
{
    public interface ILicenseAssignmentManagerLicenseAssignmentFacade
    {
        Task<List<LicenseAssignmentManagerLicenseAssignment>> Get(VimPortType vimPort);
        Task<LicenseAssignmentManagerLicenseAssignment> Get(VimPortType vimPort, string managedObjectId);
    }
}
