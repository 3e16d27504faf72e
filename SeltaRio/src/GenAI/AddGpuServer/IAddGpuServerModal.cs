/*
 * Add-GPU-server modal that carries four results back to its caller: the address, the protocol, a
 * GpuServerViewModel and a LocalDiskViewModel array. IAddGpuServerViewModel declares the same
 * protocol, server and disk members with the same types.
 */
using DotNetPLog;
using SeltaRio.Controls.Modals;
using SeltaRio.GenAI.ServerDiscovery;

namespace SeltaRio.GenAI.AddGpuServer
{
    /// <summary>
    /// Modal window interface for "Add GPU Server" flow
    /// </summary>
    public interface IAddGpuServerModal : IModalWindow
    {
        /// <summary>
        /// Get and set address after modal completion
        /// </summary>
        public string AddedServerAddress { get; set; }

        /// <summary>
        /// Get and set protocol after modal completion
        /// </summary>
        public TargetProtocol CommunicationProtocol { get; set; }

        /// <summary>
        /// Get and set GPU server view model after modal completion
        /// </summary>
        public GpuServerViewModel AddedGpuServer { get; set; }

        /// <summary>
        /// Get and set disks added to the server after modal completion
        /// </summary>
        public LocalDiskViewModel[] AddedLocalDisks { get; set; }
    }

    /// <summary>
    /// Factory whose parameterless Get returns an IAddGpuServerModal, so callers depend only on the
    /// interface and not on a concrete window.
    /// </summary>
    public interface IAddGpuServerModalFactory
    {
        IAddGpuServerModal Get();
    }
}
