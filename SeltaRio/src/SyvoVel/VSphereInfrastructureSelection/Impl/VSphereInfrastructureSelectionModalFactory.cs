/*
 * Builds the cluster-selection modal in three steps. It asynchronously creates the selection model
 * from the server address, credentials, cancellation token and progress reporter, wraps that model
 * in a view model, and wraps the view model in a modal window wrapper. The two controllers passed
 * at construction go to every model it creates. The time each build takes is written to the debug
 * log.
 */
using System;
using System.Diagnostics;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using ITrace = GartaTro.Collector.Common.Interfaces.ITrace;
using IRemoteCredentialController = GartaTro.SyvoVel.Controllers.IRemoteCredentialController;
using IDatacenterController = GartaTro.SyvoVel.Controllers.vCenter.IDatacenterController;

namespace SeltaRio.SyvoVel.VSphereInfrastructureSelection.Impl;

/// <summary>
/// Concrete implementation of <see cref="IVSphereInfrastructureSelectionModalFactory"/>.
/// </summary>
public class VSphereInfrastructureSelectionModalFactory : IVSphereInfrastructureSelectionModalFactory
{
	#region Private Fields
	private readonly IDatacenterController _datacenterController;
	private readonly IRemoteCredentialController _remoteCredentialController;

    private readonly ITrace _logger;
    #endregion

    #region Constructor
    public VSphereInfrastructureSelectionModalFactory(IDatacenterController datacenterController, IRemoteCredentialController remoteCredentialController, ITrace logger)
    {
        _datacenterController = datacenterController;
        _remoteCredentialController = remoteCredentialController;
        _logger = logger;
    }
    #endregion
    #region IVSphereInfrastructureSelectionModalFactory
    /// <summary>
    /// Creates the <see cref="VSphereInfrastructureSelectionModel"/> and wraps the modal
    /// Get returns an IModalWindow not a window
    /// </summary>
    public async Task<IVSphereInfrastructureSelectionModal> Get(string serverAddress, string username, SecureString password, CancellationToken cancellationToken, IProgress<GartaTro.Collector.Common.Interfaces.IProgressDetails> progress)
    {
		// The stopwatch spans only model creation and wrapping, not the showing of the dialog. If
		// model creation throws or is cancelled, the exception propagates and the completion line
		// is never logged.
		var stopwatch = Stopwatch.StartNew();

		_logger.Debug("VSphereInfrastructureSelectionModalFactory.Get(): starting");
            
		var model = await VSphereInfrastructureSelectionModel.Create(_remoteCredentialController, _datacenterController, serverAddress, username, password, cancellationToken, progress);

		// The view model must exist before the wrapper, because the wrapper subscribes to its Yes
		// and Cancel events in its constructor.
		var viewModel = new VSphereInfrastructureSelectionViewModel(model);
            
		var evteToClusterDescriptorResultsModal = new EvteToClusterDescriptorResultsModalWrapper(viewModel);

		stopwatch.Stop();

		_logger.Debug($"VSphereInfrastructureSelectionModalFactory.Get(): completed in {stopwatch.ElapsedMilliseconds}ms");
            
		return evteToClusterDescriptorResultsModal;
	}
    #endregion
}
