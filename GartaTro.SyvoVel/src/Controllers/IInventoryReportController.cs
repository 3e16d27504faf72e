/*
 * Writes an inventory report of the given servers to a file path for a project owner, with an
 * anonymize switch and cancellation.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.SyvoVel.DomainObjects;

namespace GartaTro.SyvoVel.Controllers
{
    public interface IInventoryReportController
    {
        Task CreateReport(string filepath, string projectOwner, List<Server> servers, bool anonymize, CancellationToken cancellationToken);
    }
}
