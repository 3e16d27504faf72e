/*
 * Reads the performance provider summary for one host, given its managed object id.
 */
using System.Threading.Tasks;
using GartaTro.vSphere.Client.DomainObjects;

namespace GartaTro.vSphere.Client.Models
{
    public interface IPerfProviderSummaryModel
    {
        Task<PerfProviderSummary> Get(IClientSession clientSession, string hostManagedObjectId);
    }
}
