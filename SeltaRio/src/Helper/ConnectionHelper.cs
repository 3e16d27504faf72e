/*
 * Forwards connection events for targets to the current IConnectionProvider and collects the
 * targets of a run as view models. If no provider is set when a connection starts, it creates a
 * ServerConnectionProvider with a loading dialog and marks it to be dropped when the connection
 * ends. A target is built with SetCurrentTarget or StartConnection and gains disks through
 * AddDisksAndServersToCurrentTarget. It joins Targets only when FinalizeCurrentTarget is called.
 * ResetConnections clears everything for a new run.
 */
using SeltaRio.Controllers.Modals;
using SeltaRio.Controllers.Modals.Interfaces;
using SeltaRio.Models.ViewModels.Entities;
using SeltaRio.Utility.Enums;
using DotNetPLog;
using System.Collections.Generic;

namespace SeltaRio.Helper
{
    public sealed class ConnectionHelper : SingeltonBase<ConnectionHelper>, IConnection
    {
        #region members
        private IConnectionProvider _currentConnection;
        /// <summary>
        /// When true, the provider is dropped after a cancel, complete or failed event, so the next
        /// start creates a fresh default provider.
        /// </summary>
        private bool _resetAfterCompletion;
        #endregion
        #region props
        public TargetViewModel CurrentTarget { get; private set; }
        public List<TargetViewModel> Targets { get; private set; }
        /// <summary>
        /// Read by CredentialsHelper: when true, stored credentials are handed back without
        /// prompting, even if the provider type does not allow reuse.
        /// </summary>
        public bool IgnoreErrors { get; set; } = false;
        #endregion
        #region constructors
        private ConnectionHelper() { }
        #endregion
        #region public methods
        public void SetCurrentConnection(IConnectionProvider currentConnection, bool resetAfterCompletion = false)
        {
            _currentConnection = currentConnection;
            this._resetAfterCompletion = resetAfterCompletion;
        }

        public void ConnectionToTargetStarted(Target target)
        {
            // Start is the only event that creates a provider. The other events do nothing when no
            // provider is set.
            CheckConnection();
            _currentConnection.ConnectionToTargetStarted(target);
        }

        public void ConnectionToTargetCancelled(Target target)
        {
            if (_currentConnection != null)
            {
                _currentConnection.ConnectionToTargetCancelled(target);
                Reset();
            }
        }

        public void ConnectionToTargetCancelled(string targetDisplayName)
        {
            if (_currentConnection != null)
            {
                _currentConnection.ConnectionToTargetCancelled(targetDisplayName);
                Reset();
            }
        }

        public void ConnectionToTargetComplete(Target target)
        {

            if (_currentConnection != null)
            {
                _currentConnection.ConnectionToTargetComplete(target);
                Reset();
            }
        }

        public void ConnectionToTargetFailed(Target target)
        {
            if (_currentConnection != null)
            {
                _currentConnection.ConnectionToTargetFailed(target);
                Reset();
            }
        }

        public void SetTargetCommunicationError(Target target, string title, string body)
        {
            if (_currentConnection != null)
            {
                // Errors and progress updates leave the provider in place because the connection
                // is still under way.
                _currentConnection.SetTargetCommunicationError(target, title, body);
            }
        }

        public void UpdateTargetConnectionProgress(Target target, string display, int progressPercent)
        {
            if (_currentConnection != null)
            {
                _currentConnection.UpdateTargetConnectionProgress(target, display, progressPercent);
            }
        }

        public void SetCurrentTarget(string name)
        {
            // Replaces any unfinished current target, which is lost unless FinalizeCurrentTarget
            // ran first.
            CurrentTarget = new TargetViewModel(name);
        }
        public void SetCurrentTarget(Target target)
        {
            CurrentTarget = new TargetViewModel(target);
        }

        public void AddDisksAndServersToCurrentTarget(Disk[] disks)
        {
            // With no current target, or with a null or empty disk array, nothing happens.
            if (CurrentTarget == null || disks == null || disks.Length < 1)
                return;

            CurrentTarget.AddDisksAndServers(disks);
        }

        public void FinalizeCurrentTarget()
        {
            if (CurrentTarget == null) return;

            // Targets stays null until the first target is finalized. Finalizing twice without a
            // new target adds the same view model twice.
            if (Targets == null)
                Targets = new List<TargetViewModel>();

            Targets.Add(CurrentTarget);
        }

        public void ResetConnections()
        {
            Targets = null;
            CurrentTarget = null;
            _currentConnection = null;
            IgnoreErrors = false;
            // Also clears the TargetManager manifest, so call this only between runs.
            TargetManager.Instance.CleanManifest();
        }

        public void StartConnection(string address)
        {
            SetCurrentTarget(address);
            // The current asset type decides how to connect. AppRunner.Settings must already be
            // set at this point.
            AppRunner.Settings.CurrentAssetType.StartConnection();
        }

        private void CheckConnection()
        {
            if (_currentConnection == null)
                SetCurrentConnection(new ServerConnectionProvider(new GenericLoadingController()), true);
        }

        private void Reset()
        {
            // Only a provider created by CheckConnection, or one set with resetAfterCompletion
            // true, is dropped. Other providers stay for later targets.
            if (_resetAfterCompletion)
                SetCurrentConnection(null, false);
        }
        #endregion
    }
}
