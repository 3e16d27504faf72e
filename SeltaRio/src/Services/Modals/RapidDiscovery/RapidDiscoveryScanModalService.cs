/*
 * Drives the discovery scan dialog. It fills the view model and wraps the scan button's existing
 * command in a guarded action that runs it on a worker task. It reacts to the progress, phase and
 * button-text callbacks that the command reports through a ScanCommandModel. One ScanCommandModel
 * built in GetViewModel is shared by the scan and cancel buttons, so cancel can reach the same
 * CancellationTokenSource the running command sees. When an OU list is required, the first click
 * only connects and fills the OU list, and a second click with at least one OU selected runs the
 * scan; otherwise one click scans.
 */
using DotNetPLog;
using SeltaRio.Controllers.Modals.RapidDiscovery;
using SeltaRio.Models.ViewModels.Collectors.RapidDiscovery;
using SeltaRio.Models.ViewModels.Modals.RapidDiscovery;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility;
using SeltaRio.Utility.CustomObjects;
using GartaTro.AssetType.Discovery.CommandModels;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace SeltaRio.Services.Modals.RapidDiscovery
{
    [ExcludeFromCodeCoverage] //UI HELPER
    public class RapidDiscoveryScanModalService : BaseModalService<RapidDiscoveryScanModalController, RapidDiscoveryScanModalViewModel>
    {
        public RapidDiscoveryScanModalService(RapidDiscoveryScanModalController controller)
        {
            _controller = controller;
        }

        /// <summary>
        /// Uses the view model the caller supplies, or a new one when null, and rewires its scan
        /// button so the caller's command still runs, but behind GetScanAction's guards. The scan
        /// button must already hold its command, because that command is captured here; the
        /// returned object is the same instance kept in _viewModel.
        /// </summary>
        public RapidDiscoveryScanModalViewModel GetViewModel(RapidDiscoveryScanModalViewModel viewModel)
        {
            _viewModel = viewModel;
            if (_viewModel == null) _viewModel = new RapidDiscoveryScanModalViewModel();
            _viewModel.DnsText.Title = "DNS IP Address (optional)";
            _viewModel.DnsText.Hint = "Use default settings";

            // Progress<T> raises ProgressChanged on the synchronization context captured at
            // construction, so building it on the UI thread sends progress updates back to that
            // thread.
            var prog = new Progress<GartaTro.Collector.Common.Interfaces.IProgressDetails>();
            prog.ProgressChanged += (s, e) => UpdateProgressCallBack(e);
            // One model object lives for the whole dialog: the command writes OuList and
            // DidScanExecute into it, and both buttons and the enable check read it.
            var scanCommandModel = new ScanCommandModel
            {
                Progress = prog,
                CancellationTokenSource = new CancellationTokenSource(),
                UpdateScanButtonText = ( text) => UpdateScanButtonText(text),
                UpdateScanPhase = (phase) => UpdateScanPhase(phase),
                OuListRequired = _viewModel.OuListRequired
            };

            // Captured before SetCommand replaces the button's command, so the wrapper calls the
            // original command rather than itself.
            var currentCommand = GetScanAction(_viewModel.ScanButton.Command);
            
            if (_viewModel.OuListRequired)
            {
                _viewModel.ScanButton.UpdatableText.Value = "Connect";
            }
            else
            {
                _viewModel.ScanButton.UpdatableText.Value = "Scan";
            }
            
            // Reads the address and DNS text at click time rather than at setup, then hands the
            // shared model to the guarded action.
            var newCommand = new Action<ScanCommandModel>(input =>
            {
                input.Input = _viewModel.TextBox.Content;
                input.Dns = _viewModel.DnsText.Content;
                currentCommand(input);
            });
            // The button is enabled while no OU list has come back, or once at least one returned
            // OU is selected; for example, with three OUs all unticked it stays disabled.
            _viewModel.ScanButton.SetCommand(_ => newCommand(scanCommandModel),
                _ => scanCommandModel.OuList == null || scanCommandModel.OuList.Any(a => a.Selected.Value));

            //cancel button
            _viewModel.CancelButton = new ButtonObject { Text = Strings.GetString(Strings.StringIndex.ModalCancel_323) };
            // Cancel shares the scan model so that, during a run, it can cancel that run's token
            // instead of closing at once.
            _viewModel.CancelButton.SetCommand(_ => { CloseModal(scanCommandModel); });
            _viewModel.SelectAllButton = new ButtonObject
            {
                Text = Strings.GetString(Strings.StringIndex.ModalSelectAll_318),
                IsDisabled = { Value = false }
            };
            return _viewModel;
        }

        /// <summary>
        /// Shows the percentage rounded to two places with midpoints away from zero; for example,
        /// 45.678 is shown as 45.68%.
        /// </summary>
        private void UpdateProgressCallBack(GartaTro.Collector.Common.Interfaces.IProgressDetails progress)
        {
            // We don't want to update progress while connecting.
            // This is specific to the scenario where the scan becomes the connection.
            if (_viewModel.ScanPhase == ScanPhase.Connecting) return;
            _viewModel.ProcessingText.Value = string.Format(
                Strings.GetString(Strings.StringIndex.ModalRapidDiscoveryScanModalViewProcessing502),
                $"{Math.Round(progress.ProgressPercentage, 2, MidpointRounding.AwayFromZero)}%");
        }

        private void UpdateScanButtonText(string text)
        {
            _viewModel.ScanButton.UpdatableText.Value = text;
        }

        /// <summary>
        /// Need to keep track of the current phase because sometimes we need to know if we are connecting or actually scanning.
        /// This is a known requirement of the Docker container scanning scenario. 
        /// If we fail to connect, we need to be able to exit the modal and go back to the manual connection screen.
        /// </summary>
        /// <param name="scanPhase"></param>
        private void UpdateScanPhase(ScanPhase scanPhase)
        {
            _viewModel.ScanPhase = scanPhase;
            // The processing text is turned on only when scanning starts; a Connecting phase
            // leaves it as it was.
            if (scanPhase == ScanPhase.Scanning)
            {
                _viewModel.ShowProcessText.Value = true;
            }
        }

        /// <summary>
        /// Builds the click handler around the original command. It ignores clicks while processing
        /// and locks the inputs. It picks Connecting when an OU list is needed and not yet loaded,
        /// and Scanning otherwise. It then runs the command on a thread-pool task, and afterwards
        /// shows the returned OU list, shows an error, or closes the dialog.
        /// </summary>
        private Action<ScanCommandModel> GetScanAction(ICommand currentCommand)
        {
            return input =>
            {
                // Stops a second click from starting a parallel run; this class clears
                // IsProcessing only when an OU list arrives or an error is shown.
                if (_viewModel.IsProcessing.Value)
                {
                    return;
                }

                _viewModel.IsProcessing.Value = true;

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

                // Clears errors left by an earlier failed attempt before the new attempt starts.
                _viewModel.TextBox.HasError.Value = false;
                _viewModel.TextBox.ErrorMessage.Value = "";
                _viewModel.HasError.Value = false;
                _viewModel.ErrorMessage.Value = "";
                _viewModel.TextBox.IsReadOnly.Value = true;
                _viewModel.DnsText.IsReadOnly.Value = true;

                Task.Run(() =>
                {
                    try
                    {
                        // Runs the original command synchronously on the worker; it reports back
                        // through the shared model's callbacks and fields.
                        currentCommand.Execute(input);
                        // In the scenario of connecting to a get a list of OUs, we want to prevent the modal from closing but display list of OUs.
                        if (!input.DidScanExecute && input.OuList != null && _viewModel.OuList.Value == null)
                        {
                            // Once the list is stored in the view model, OuList is no longer null,
                            // so later clicks take the Scanning branch.
                            _viewModel.OuList.Value = input.OuList;
                            _viewModel.OuCount.Value = input.OuList.Count;
                            _viewModel.OuExist.Value = true;
                            _viewModel.IsProcessing.Value = false;
                            UpdateScanButtonText("Scan");
                        }
                    }
                    catch (Exception ex)
                    {
                        var userMessageEx = UserExceptionMessage(ex);
                        // Know that the scan was cancelled by checking the cancellation token.
                        if (input.CancellationTokenSource.IsCancellationRequested)
                        {
                            // A cancelled run closes without an error message, because the cancel
                            // button only set the token and left the dialog open.
                            CloseModal();
                        }
                        else
                        {
                            _viewModel.ShowProcessText.Value = false;
                            //Display error message on modal view
                            ModalScanError(userMessageEx.Message.Trim());
                        }
                        // Failed and cancelled runs are both recorded in telemetry, and the return
                        // skips the close check below.
                        AppRunner.Telemetry.AddException(ex);
                        return;
                    }

                    // A command that only fetched OUs leaves DidScanExecute false, so the dialog
                    // stays open for OU selection.
                    if (input.DidScanExecute)
                    {
                        CloseModal();
                    }
                });
            };
        }

        /// <summary>
        /// Get the first InnerException as the UI is largely providing what the user sees when executing the command(s).
        /// </summary>
        /// <param name="ex"></param>
        /// <returns></returns>
        private Exception UserExceptionMessage(Exception ex)
        {
            // An AggregateException with no inner exceptions gives null from FirstOrDefault, so
            // the original exception is returned.
            return (ex as System.AggregateException)?.InnerExceptions?.FirstOrDefault()
                   ?? ex;
        }

        private void CloseModal()
        {
            // Closes through AppRunner.BeginInvoke, because this is reached from the worker task.
            AppRunner.BeginInvoke(() =>
            {
                // Change Cursor to default for controler.CloseModal();
                WaitCursor.DisplayDefaultCursor();
                _controller.CloseModal();
            });
        }

        /// <summary>
        /// Unlocks the dialog for a retry. Before any OU list is loaded, the address and DNS fields
        /// reopen and the button returns to Connect or Scan. Once a list is loaded, the fields stay
        /// read-only and the button reads Scan, so only the OU selection can change.
        /// </summary>
        private void ModalScanError(string message)
        {
            _viewModel.IsProcessing.Value = false;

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
        
        /// <summary>
        /// While a run is in progress, cancel only signals the token and shows the wait cursor; the
        /// worker then closes the dialog if the command throws with the token cancelled, or if it
        /// reports DidScanExecute. When idle, the dialog closes at once.
        /// </summary>
        private void CloseModal(ScanCommandModel model)
        {
            if (_viewModel.IsProcessing.Value)
            {
                model.CancellationTokenSource.Cancel();

                // Change Cursor to Hourglass for controler.CloseModal();
                WaitCursor.DisplayWaitCursor();
            }
            else
            {
                // Change Cursor to default for controler.CloseModal();
                WaitCursor.DisplayDefaultCursor();
                _controller.CloseModal();
            }
        }
    }
}
