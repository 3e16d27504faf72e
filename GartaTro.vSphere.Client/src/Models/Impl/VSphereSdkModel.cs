/*
 * Checks whether a server exposes the vSphere SDK by fetching its vim service WSDL through the
 * facade and searching the text for the vim25 service URN.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.vSphere.Client.Facades;

namespace GartaTro.vSphere.Client.Models.Impl
{
    public class VSphereSdkModel : IVSphereSdkModel
    {
        private readonly IVSphereSdkFacade _facade;

        public VSphereSdkModel(IVSphereSdkFacade facade)
        {
            this._facade = facade;
        }

        public async Task<bool> IsSdkPresent(String serverAddress, CancellationToken cancellationToken)
        {
            string url = await this._facade.GetVimServiceWsdl(serverAddress, cancellationToken);
            
            // A null result gives false. Contains is an ordinal, case-sensitive match.
            return url?.Contains("urn:vim25Service") == true;
        }
    }
}
