/*
 * Capture-run model with prepare, start and end calls, and observable lists of GPU servers and
 * local disks.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using SeltaRio.GenAI.ServerDiscovery;

using GartaTro.GenAI.BusinessObjects;

namespace SeltaRio.GenAI.CollectorRun
{
    public interface IGenAICollectorRunModel
    {
        public ObservableCollection<GpuServerViewModel> GpuServers { get; }
        public ObservableCollection<LocalDiskViewModel> LocalDisks { get; } 

        public void PrepareCollectionRun();
        /// <summary>
        /// Takes the server and disk lists as arguments even though GpuServers and LocalDisks are
        /// also exposed as properties; the returned Task represents the run, and the token is its
        /// cancellation path.
        /// </summary>
        public Task StartCollectionRun(ObservableCollection<GpuServerViewModel> gpuServers, 
                                        ObservableCollection<LocalDiskViewModel> localDisks, 
                                        TimeSpan duration,
                                        CancellationToken cancellationToken);

        /// <summary>
        /// userCancelled lets the end step tell a user stop apart from a normal finish.
        /// </summary>
        public void EndCollectionRun(bool userCancelled);
    }
}
