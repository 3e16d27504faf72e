/*
 * Holds the server lists sorted by role and runs a performance collection in three steps.
 * PrepareCollectionRun yields a report context. StartCollectionRun then takes that context, the
 * targets each paired with an Action<bool> callback, a cancellation token and an optional guest VM
 * progress handler. EndCollectionRun closes the run with an end time and a userClosed flag, so one
 * context flows through all three calls.
 */
using GartaTro.Collector.Common.Interfaces;
using GartaTro.SyvoVel.DomainObjects;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace SeltaRio.SyvoVel.CollectorRun
{
    /// <summary>
    /// Every list is get-only, so callers change a collection's contents in place instead of
    /// replacing the collection, and bindings to it stay valid.
    /// </summary>
    public interface ICollectorRunModel
    {
        /// <summary>
        /// Gets or sets the list of servers that aren't hosted on VMs (ESX or Hyper-V)
        /// or virtualization management servers (VCenter).
        /// </summary>
        ObservableCollection<Server> PhysicalServers { get; }

        /// <summary>
        /// Gets or sets the list of Hyper-V hypervisor servers.
        /// </summary>
        ObservableCollection<Server> HyperVs { get; }

        /// <summary>
        /// Gets or sets the list of hypervisor servers that aren't Hyper-V (i.e. ESX)
        /// </summary>
        ObservableCollection<Server> OtherHypervisors { get; }

        /// <summary>
        /// Gets or sets the list of servers which are hosted on VMs (ESX or Hyper-V).
        /// </summary>
        ObservableCollection<Server> TargetedVirtualMachines { get; }

        /// <summary>
        /// Gets or sets the list of VCenter Servers
        /// </summary>
        ObservableCollection<Server> VCenters { get; }

        /// <summary>
        /// Prepare the collection run
        /// </summary>
        IPerformanceReportContext PrepareCollectionRun();

        /// <summary>
        /// Start the collection run
        /// </summary>
        /// <param name="collectionTargets">list of targets and if a report must be generated for them</param>
        Task StartCollectionRun(
            IPerformanceReportContext performanceReportContext,
            List<(Server, Action<bool>)> collectionTargets,
            System.Threading.CancellationToken cancellationToken,
            IStepProgressHandler guestVmStepProgressHandler = null);

        /// <summary>
        /// Takes the same context that PrepareCollectionRun produced and StartCollectionRun used,
        /// together with the end time and the userClosed flag.
        /// </summary>
        Task EndCollectionRun(
            IPerformanceReportContext performanceReportContext,
            DateTime endTime,
            bool userClosed);
    }
}
