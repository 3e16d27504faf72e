/*
 * Loads the vCenter inventory for the infrastructure selection screen. It turns a user name and
 * SecureString password into a REST credential, then asks the datacenter controller for the
 * datacenters and their clusters and stores the result in Datacenters. The async Create factory
 * builds the model and awaits that load, so its caller receives a populated model. A model built
 * with the plain constructor keeps Datacenters null until PopulateInfrastructure completes.
 */
using GartaTro.Collector.Common.Interfaces;
using GartaTro.SyvoVel.Controllers;
using GartaTro.SyvoVel.Controllers.vCenter;
using GartaTro.SyvoVel.DomainObjects;
using System;
using System.Collections.Generic;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using SshElevationMethod = GartaTro.GenAI.DomainObjects.SshElevationMethod;

namespace SeltaRio.SyvoVel.VSphereInfrastructureSelection.Impl
{
    public class VSphereInfrastructureSelectionModel : IVSphereInfrastructureSelectionModel
    {
        private readonly IRemoteCredentialController _remoteCredentialController;
        private readonly IDatacenterController _datacenterController;

        public List<GartaTro.SyvoVel.DomainObjects.VCenter.Datacenter> Datacenters { get; set; }

        public VSphereInfrastructureSelectionModel(
            IRemoteCredentialController remoteCredentialController,
            IDatacenterController datacenterController)
        {
            _remoteCredentialController = remoteCredentialController;
            _datacenterController = datacenterController;
        }

        public async Task PopulateInfrastructure(string serverAddress, string username, SecureString password, CancellationToken cancellationToken, IProgress<IProgressDetails> progress)
        {
            // No SSH elevation applies to a REST credential, so a null elevation method is passed.
            var remoteCredential = await _remoteCredentialController.Get(CommunicationProtocol.rest, username, password, default(SshElevationMethod?));
            // Replaces any earlier list. The token and progress reporter go to the controller
            // unchanged, so the controller alone decides how cancellation and progress behave.
            Datacenters = await _datacenterController.GetDatacenters(serverAddress, remoteCredential, cancellationToken, progress);
        }

        /// <summary>
        /// If the credential lookup or the load throws or is cancelled, the exception propagates
        /// and no model is returned.
        /// </summary>
        public static async Task<VSphereInfrastructureSelectionModel> Create(
            IRemoteCredentialController remoteCredentialController,
            IDatacenterController datacenterController,
            string serverAddress,
            string username,
            SecureString password,
            CancellationToken cancellationToken,
            IProgress<IProgressDetails> progress)
        {
            var model = new VSphereInfrastructureSelectionModel(remoteCredentialController, datacenterController);
            await model.PopulateInfrastructure(serverAddress, username, password, cancellationToken, progress);
            return model;
        }

 
    }
}
