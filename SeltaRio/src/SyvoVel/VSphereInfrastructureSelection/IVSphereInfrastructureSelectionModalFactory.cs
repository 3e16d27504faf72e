/*
 * Builds the selection modal asynchronously from a vCenter address and credentials. The password
 * is a SecureString, and the method takes a cancellation token and an IProgress<IProgressDetails>
 * for the loading work.
 */
using System;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Interfaces;

namespace SeltaRio.SyvoVel.VSphereInfrastructureSelection {
    public interface IVSphereInfrastructureSelectionModalFactory {
        Task<IVSphereInfrastructureSelectionModal> Get(
            string serverAddress, string username, SecureString password,
            CancellationToken cancellationToken, IProgress<IProgressDetails> progress);
    }
}
