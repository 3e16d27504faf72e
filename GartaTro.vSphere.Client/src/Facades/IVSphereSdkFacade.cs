/*
 * Downloads the service WSDL text from a server address, with cancellation support.
 */
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.vSphere.Client.Facades
{
    public interface IVSphereSdkFacade
    {
        Task<string> GetVimServiceWsdl(string serverAddress, CancellationToken cancellationToken);
    }
}
