/*
 * Drives the rapid discovery scan modal: a scan button that may first need a Connect round to
 * fetch an OU list, plus live progress text, error display and cancel. GetViewModel wraps the view
 * model's existing scan command in GetScanAction, which runs it on a worker task through one
 * ScanCommandModel shared by every click. After a run, a fetched OU list is stored and the button
 * turns to Scan, while a finished scan closes the modal. Failures go to ModalScanError, or to
 * CloseModal when cancelled. Cancel either signals the running command or closes at once.
 */
using DotNetPLog;

using SeltaRio.Controllers.Modals.RapidDiscovery;
using SeltaRio.Helper;
using SeltaRio.Models.ViewModels.Collectors.RapidDiscovery;
using SeltaRio.Models.ViewModels.Modals.RapidDiscovery;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.DataObjects;
using SeltaRio.Utility.Enums;

using GartaTro.AssetType.Discovery.CommandModels;
using GartaTro.Collector.Common.Interfaces;

using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace SeltaRio.Services.Modals.RapidDiscovery
{
    [ExcludeFromCodeCoverage]
    public class RapidDiscoveryScanModalService : BaseModalService<RapidDiscoveryScanModalController, RapidDiscoveryScanModalViewModel>
    {

        #region Constructor
        public RapidDiscoveryScanModalService(RapidDiscoveryScanModalController controller)
        {
            _controller = controller;
        }
        #endregion

        public RapidDiscoveryScanModalViewModel GetViewModel(RapidDiscoveryScanModalViewModel viewModel)
        {
            _viewModel = viewModel;
            if (_viewModel == null)
            {
                _viewModel = new RapidDiscoveryScanModalViewModel();
            }

            _viewModel.DnsText.Title = "DNS IP Address (optional)";
            _viewModel.DnsText.Hint = "Use default settings";

            // Progress<T> captures the current synchronization context when constructed, so if
            // this runs on the UI thread, progress updates are raised there.
            var progress = new Progress<IProgressDetails>();

            progress.ProgressChanged += (s, e) => { UpdateProgressCallBack(e); };

            // One model serves every click, so an OU list written by the Connect round is still
            // present for the Scan round, and its cancellation source is the same one Cancel
            // triggers.
            var scanCommandModel = new ScanCommandModel()
            {
                Progress = progress,
                CancellationTokenSource = new CancellationTokenSource(),
                UpdateScanButtonText = x => UpdateScanButtonText(x),
                UpdateScanPhase = x => UpdateScanPhase(x),
                OuListRequired = _viewModel.OuListRequired
            };

            // Get the initial scan action. This will either be a Connect or a Scan action
            var newScanAction = GetScanAction(_viewModel.ScanButton.Command);

            if (_viewModel.OuListRequired)
            {
                _viewModel.ScanButton.UpdatableText.Value = "Connect";
            }
            else
            {
                _viewModel.ScanButton.UpdatableText.Value = "Scan";
            }

            // Wraps the action so each click first copies the current host and DNS text into the
            // shared model; edits made before clicking are therefore used.
            var scanAction = new Action<ScanCommandModel>(input =>
            {
                input.Input = _viewModel.TextBox.Content;
                input.Dns = _viewModel.DnsText.Content;
                newScanAction.Invoke(input);
            });

            // The original command was captured in newScanAction before this call replaces it, so
            // the wrapper runs the underlying command rather than itself. Can-execute is true
            // while no OU list has been fetched, or when at least one OU is selected; a fetched
            // list with nothing ticked disables the button.
            _viewModel.ScanButton.SetCommand(x => scanAction(scanCommandModel),
                x => scanCommandModel.OuList == null || scanCommandModel.OuList.Any(a => a.Selected.Value)
            );

            var cancelButton = new ButtonObject()
            {
                Text = Strings.GetString(Strings.StringIndex.Cancel)
            };
            // Cancel goes through CloseModal(model), which decides between signalling a running
            // command and closing straight away.
            cancelButton.SetCommand(x => CloseModal(scanCommandModel));
            _viewModel.CancelButton = cancelButton;

            _viewModel.SelectAllButton = new ButtonObject()
            {
                Text = Strings.GetString(Strings.StringIndex.RapidDiscoverySelectAll),
                IsDisabled = { Value = false }
            };

            return _viewModel;
        }

        #region Private Methods

        private void UpdateProgressCallBack(IProgressDetails progress)
        {
            // Progress is ignored while connecting, so the percentage text only changes in the
            // scanning phase.
            if (_viewModel.ScanPhase == ScanPhase.Connecting)
            {
                return;
            }

            // Rounds to two places with midpoints away from zero, so 42.125 becomes "42.13%", and
            // then fills the localized scanning text.
            _viewModel.ProcessingText.Value =
                string.Format(
                    Strings.GetString(Strings.StringIndex.CollectorScanning), $"{Math.Round(progress.ProgressPercentage, 2, MidpointRounding.AwayFromZero)}%");
        }

        private void UpdateScanButtonText(string text)
        {
            _viewModel.ScanButton.UpdatableText.Value = text;
        }

        private void UpdateScanPhase(ScanPhase scanPhase)
        {
            _viewModel.ScanPhase = scanPhase;

            // Only the scanning phase turns the process text on; other phases leave it as it is.
            if (scanPhase == ScanPhase.Scanning)
            {
                _viewModel.ShowProcessText.Value = true;
            }
        }

        private Action<ScanCommandModel> GetScanAction(ICommand currentCommand)
        {
            return new Action<ScanCommandModel>((input) =>
            {
                // A click that arrives while a run is in progress is ignored.
                if (_viewModel.IsProcessing.Value)
                {
                    return;
                }

                _viewModel.IsProcessing.Value = true;

                // Connect is chosen only when an OU list is required and none has been stored;
                // otherwise the click scans.
                if (_viewModel.OuList.Value == null && _viewModel.OuListRequired)
                {
                    UpdateScanPhase(ScanPhase.Connecting);
                    UpdateScanButtonText("Connecting...");
                }
                else
                {
                    UpdateScanPhase(ScanPhase.Scanning);
                    UpdateScanButtonText("Scanning...");
                }

                _viewModel.TextBox.HasError.Value = false;
                _viewModel.TextBox.ErrorMessage.Value = "";
                _viewModel.HasError.Value = false;
                _viewModel.ErrorMessage.Value = "";
                _viewModel.TextBox.IsReadOnly.Value = true;
                _viewModel.DnsText.IsReadOnly.Value = true;

                // The command runs on a thread-pool task, so the click handler returns at once and
                // IsProcessing stays true until a branch below clears it.
                Task.Run(() =>
                {
                    try
                    {
                        currentCommand.Execute(input);

                        // When the command did not scan but returned an OU list for the first
                        // time, the list is stored, processing ends and the button reads Scan, so
                        // the next click scans. The text boxes stay read-only on this path.
                        if (!input.DidScanExecute)
                        {
                            if (input.OuList != null && _viewModel.OuList.Value == null)
                            {
                                _viewModel.OuList.Value = input.OuList;
                                _viewModel.OuCount.Value = input.OuList.Count;
                                _viewModel.OuExist.Value = true;

                                _viewModel.IsProcessing.Value = false;

                                UpdateScanButtonText("Scan");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // An AggregateException is reduced to its first inner exception for the
                        // message shown; telemetry still receives the original.
                        var actualException = UserExceptionMessage(ex);

                        // If Cancel was pressed, the run ends by closing the modal instead of
                        // showing an error.
                        if (input.CancellationTokenSource.IsCancellationRequested)
                        {
                            CloseModal();
                        }
                        else
                        {
                            _viewModel.ShowProcessText.Value = false;
                            ModalScanError(actualException.Message.Trim());
                        }

                        AppRunner.Telemetry.AddException(ex);
                        // Returning here skips the close below, so a failed run leaves the modal
                        // open unless it was cancelled.
                        return;
                    }

                    if (input.DidScanExecute)
                    {
                        CloseModal();
                    }
                });
            });
        }

        private Exception UserExceptionMessage(Exception ex)
        {
            // Only the first inner exception is used; an AggregateException with none is returned
            // as it is.
            if (ex is AggregateException ax)
            {
                var innerException = ax.InnerExceptions?.FirstOrDefault();

                if (innerException != null)
                {
                    return innerException;
                }
            }

            return ex;
        }

        private void CloseModal()
        {
            // Called from the worker task, so the cursor reset and the close are queued through
            // AppRunner.BeginInvoke.
            AppRunner.BeginInvoke(() =>
                {
                    WaitCursor.DisplayDefaultCursor();
                    _controller.CloseModal();
                }
            );
        }

        private void ModalScanError(string message)
        {
            _viewModel.IsProcessing.Value = false;

            // Before an OU list exists, the inputs are unlocked and the button goes back to
            // Connect or Scan, as at the start. Once a list exists, the inputs stay locked and the
            // button reads Scan.
            if (_viewModel.OuList.Value == null)
            {
                _viewModel.TextBox.IsReadOnly.Value = false;
                _viewModel.DnsText.IsReadOnly.Value = false;

                if (_viewModel.OuListRequired)
                {
                    _viewModel.ScanButton.UpdatableText.Value = "Connect";
                }
                else
                {
                    _viewModel.ScanButton.UpdatableText.Value = "Scan";
                }
            }
            else
            {
                _viewModel.ScanButton.UpdatableText.Value = "Scan";
            }

            _viewModel.HasError.Value = true;
            _viewModel.ErrorMessage.Value = message;
        }

        private void CloseModal(ScanCommandModel model)
        {
            // During a run, cancel only signals the token and shows the wait cursor. If the
            // command then throws with cancellation requested, the worker's catch closes the modal
            // and restores the cursor.
            if (_viewModel.IsProcessing.Value)
            {
                model.CancellationTokenSource.Cancel();
                WaitCursor.DisplayWaitCursor();
            }
            else
            {
                // Idle case: the modal closes at once on the calling thread.
                WaitCursor.DisplayDefaultCursor();

                _controller.CloseModal();
            }
        }
        #endregion
    }
}
