/*
 * Checks the inputs for an inventory report and passes the work to the injected report model,
 * which writes the report and returns the task; the controller keeps no other state.
 */
using GartaTro.SyvoVel.DomainObjects;
using GartaTro.SyvoVel.Models;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
namespace GartaTro.SyvoVel.Controllers.Impl
{
    public class InventoryReportController : IInventoryReportController
    {
        private readonly IInventoryReportModel _inventoryReportModel;

        public InventoryReportController(IInventoryReportModel inventoryReportModel)
        {
            _inventoryReportModel = inventoryReportModel;
        }

        public Task CreateReport(string filepath, string projectOwner, List<Server> servers, bool anonymize, CancellationToken cancellationToken)
        {
            // The null check and the anonymize refusal throw before any task exists, so callers
            // get these errors synchronously rather than from the returned task.
            if (servers == null) throw new ArgumentNullException(nameof(servers));
            // The report writers have no anonymized form: refuse rather than write real names.
            if (anonymize) throw new NotSupportedException("Anonymized inventory reports are not available.");

            return _inventoryReportModel.CreateReportAsync(filepath, projectOwner, servers, cancellationToken);
        }
    }
}
