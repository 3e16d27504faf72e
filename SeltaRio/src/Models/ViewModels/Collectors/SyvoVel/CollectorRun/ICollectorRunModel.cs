/*
 * Starts and ends a performance collection run. StartCollectionRun pairs each server with a bool
 * callback and yields a report context. EndCollectionRun later takes that context back, together
 * with the end time and a user-closed flag.
 */
using SeltaRio.Controls.Impl.ModalWindows.ErrorModal;
using GartaTro.SyvoVel.DomainObjects;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.CollectorRun
{
    public interface ICollectorRunModel
    {
        ObservableCollection<Server> PhysicalServers { get; }

        Task<IPerformanceReportContext> StartCollectionRun(List<(Server server, Action<bool> stopAllPerfTimer)> collectionTargets, CancellationToken cancellationToken);

        Task EndCollectionRun(IPerformanceReportContext performanceReportContext, DateTime endTime, bool userClosed);
    }
}
