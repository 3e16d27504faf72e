/*
 * Runs an asynchronous operation on a worker thread behind a blocking progress dialog and hands
 * the outcome to caller-supplied success or failure callbacks. Each ShowProgress overload builds a
 * ProgressService whose cancel callback calls PerformCancel. ShowProgressInternal then starts the
 * work, builds the window and opens it. The window's Loaded handler awaits the work and checks the
 * shared CancellationTokenSource before and after the await. cancellationToken, model and progress
 * are replaced on every call.
 */
using SeltaRio.Controllers.Modals.Base;
using SeltaRio.Controls.Modals.Workloads;
using SeltaRio.Models.MessageDisplaySettings.Settings;
using SeltaRio.Models.ViewModels.Modals.Workloads;
using SeltaRio.Services.Modals.Workloads;
using SeltaRio.Utility.Handler;
using GartaTro.Collector.Common;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace SeltaRio.Controllers.Modals.Workloads
{
    [ExcludeFromCodeCoverage]
    public class ProgressModalController : BaseModalController<ProgressModal, ProgressService>
    {
        /// <summary>
        /// True from the moment Loaded fires until the run ends by success, failure or
        /// cancellation. While it is true, a new ShowProgressInternal call starts its work but
        /// never opens its window.
        /// </summary>
        private bool busy;

        private Progress<double> progress;
        private CancellationTokenSource cancellationToken;
        private ProgressViewModel model;
        public void ShowProgress(string serverName, CancellationTokenSource cancToken, Func<IProgress<double>, Task> operation, Action<Exception> failureOperation, Action sucessOperation)
        {
            _service = new ProgressService(serverName, x =>
            {
                PerformCancel();
            });
            ShowProgressInternal(cancToken, operation, failureOperation, sucessOperation);
        }
        public void ShowProgress(string title, string message, CancellationTokenSource cancToken, Func<IProgress<double>, Task> operation, Action<Exception> failureOperation, Action sucessOperation)
        {
            _service = new ProgressService(title, message, x =>
            {
                PerformCancel();
            });
            ShowProgressInternal(cancToken, operation, failureOperation, sucessOperation);
        }
        private void ShowProgressInternal(CancellationTokenSource cancToken, Func<IProgress<double>, Task> operation, Action<Exception> failureOperation, Action sucessOperation)
        {
            cancellationToken = cancToken;

            model = _service.GetViewModel();
            // Progress<T> posts reports to the synchronization context that is current when it is
            // built. Calling from the UI thread therefore sets model.Progress on that thread
            // rather than on the worker.
            progress = new Progress<double>(value =>
            {
                model.Progress = value;
            });

            _modal = new ProgressModal
            {
                DataContext = model
            };

            // The work starts before the window is shown. If the token is already cancelled,
            // Task.Run skips the operation and the task ends as cancelled.
            Task workingTask = Task.Run(() => operation(progress), cancellationToken.Token);

            _modal.Loaded += async (s, e) =>
            {
                try
                {
                    busy = true;
                    if (CheckCancelledTask())
                        return;
                    await workingTask;
                    // Checked again after the await, so a run cancelled through PerformCancel
                    // never reaches sucessOperation, even when the operation returns normally.
                    if (CheckCancelledTask())
                        return;
                }
                catch (Exception ex)
                {
                    // Awaiting a cancelled task throws, so a cancellation lands here and returns
                    // without calling failureOperation.
                    if (CheckCancelledTask())
                        return;
                    // The window is not closed on failure; model.Error holds the exception while
                    // failureOperation runs.
                    busy = false;
                    model.Error = ex;
                    failureOperation(ex);
                }
                if (workingTask.IsCompleted && !workingTask.IsFaulted)
                {
                    CloseModal();
                    busy = false;
                    sucessOperation();
                }
            };

            // The dialog opens even when the work has already ended, so Loaded always reports the
            // outcome. Because ShowDialog blocks, this call returns only after the window closes.
            if (!busy)
            {
                OpenModal();
            }
        }
        private bool CheckCancelledTask()
        {
            var result = cancellationToken.IsCancellationRequested;
            if (result)
            {
                busy = false;
                CloseModal();
            }
            return result;
        }

        /// <summary>
        /// Cancels before closing, so the Loaded handler's next check sees the request and reports
        /// neither success nor failure.
        /// </summary>
        private void PerformCancel()
        {
            cancellationToken.Cancel();
            CloseModal();
        }

        #region Public Methods
        public override void OpenModal()
        {
            if (_modal == null)
                return;
            AppRunner.AddWindowToStack(_modal);
            _modal.ShowDialog();
        }
        public override void CloseModal()
        {
            if (_modal == null)
                return;
            AppRunner.RemoveWindowFromStack(_modal);
            _modal.Close();
        }
        #endregion

        /// <summary>
        /// Closes the progress window before showing the error. When an exception is given, detail
        /// is not used.
        /// </summary>
        internal void ReportError(string title, string detail, Exception ex = null)
        {
            CloseModal();
            ErrorDisplaySettings errSettings;
            if (ex == null)
                errSettings = new ErrorDisplaySettings(title, detail, ModalButtonType.Close) { ShowHelpButton = true };
            else
                errSettings = new ErrorDisplaySettings(title, ex) { ShowHelpButton = true };
            MessageModalHandler.ShowError(errSettings);
        }

    }
}
