/*
 * Queries license assignments through the SOAP port, using a fixed reference to the license
 * assignment manager. One overload returns all assignments, or an empty list when the server sends
 * none. The other asks about one entity id and returns the first assignment, or null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GartaTro.vSphere.Client.Infrastructure;
using GartaTro.vSphere.Client.DomainObjects;
using Proxy = GartaTro.vSphere.Proxy;

namespace GartaTro.vSphere.Client.Facades.Impl;


public class LicenseAssignmentManagerLicenseAssignmentFacade : ILicenseAssignmentManagerLicenseAssignmentFacade
{
    private readonly Proxy.ManagedObjectReference _licenseManagerLicenseInfoFacadeReference;

    public LicenseAssignmentManagerLicenseAssignmentFacade()
    {
        // Both queries share this reference and it never changes, so it is built once per
        // instance.
        _licenseManagerLicenseInfoFacadeReference = new Proxy.ManagedObjectReference()
        {
            type = "LicenseAssignmentManager",
            Value = "LicenseAssignmentManager"
        };
    }

    public async Task<List<Proxy.LicenseAssignmentManagerLicenseAssignment>> Get(Proxy.VimPortType vimPort)
    {
        var request = new Proxy.QueryAssignedLicensesRequest { _this = _licenseManagerLicenseInfoFacadeReference };

        var result = await vimPort.QueryAssignedLicensesAsync(request);

        // A null result array becomes an empty list, so callers can enumerate without a null
        // check.
        return result.returnval?.ToList() ?? new List<Proxy.LicenseAssignmentManagerLicenseAssignment>();
    }

    public async Task<Proxy.LicenseAssignmentManagerLicenseAssignment> Get(Proxy.VimPortType vimPort, string managedObjectId)
    {
        var request = new Proxy.QueryAssignedLicensesRequest { _this = _licenseManagerLicenseInfoFacadeReference, entityId = managedObjectId };

        var result = await vimPort.QueryAssignedLicensesAsync(request);

        // Returns null both when the result array is null and when it is empty.
        return result.returnval?.FirstOrDefault();
    }
}
