using GartaTro.SyvoVel.DomainObjects;
using GartaTro.SyvoVel.Models;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
namespace GartaTro.SyvoVel.Controllers.Impl
{
    /// <summary>
    /// Validates arguments, then hands report creation to the model; filepath and projectOwner are
    /// passed through unchecked.
    /// </summary>
    public class InventoryReportController : IInventoryReportController
    {
        private readonly IInventoryReportModel _inventoryReportModel;

        public InventoryReportController(IInventoryReportModel inventoryReportModel)
        {
            _inventoryReportModel = inventoryReportModel;
        }

        public Task CreateReportAsync(string filepath, string projectOwner, List<Server> servers, CancellationToken cancellationToken)
        {
            // Only the server list is checked here; an empty list is still passed on.
            if (servers == null) throw new ArgumentNullException(nameof(servers));

            return _inventoryReportModel.CreateReportAsync(filepath, projectOwner, servers, cancellationToken);
        }
    }
}
