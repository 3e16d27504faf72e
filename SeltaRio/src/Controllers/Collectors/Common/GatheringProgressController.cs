/*
 * Step that runs data gathering on a worker thread and routes the wizard by the outcome. On
 * activation it prepares a partial model and moves on at once when the service reports a backup in
 * progress. It then awaits StartCollecting; a true result moves on with an argument based on
 * whether the data should be uploaded. Cancellation or any other error clears the shared state and
 * returns to the initial step, and for errors a support message is shown first.
 */
using System;
using System.Threading.Tasks;

using DotNetPLog;

using SeltaRio.Controllers.Base;
using SeltaRio.Controls.Windows.Collectors.Shared;
using SeltaRio.Models.MessageDisplaySettings.Settings;
using SeltaRio.Services.Collectors.Common;
using SeltaRio.Services.Collectors.Shared;
using SeltaRio.Services.Collectors.State;
using SeltaRio.Utility.Classes;
using SeltaRio.Utility.Handler;

using GartaTro.Collector.Common;

namespace SeltaRio.Controllers.Collectors.Common
{
    public class GatheringProgressController : LinkedListBaseController<_GatheringProgressControl, GatheringRunProgressService>
    {
        private IStateManager _stateManager;
        public GatheringProgressController(IStateManager stateManager) : base(new _GatheringProgressControl())
        {
            _stateManager = stateManager;
            _service = new GatheringRunProgressService(this, _stateManager);
            _panel.DataContext = _service.GetViewModel();
        }

        protected override async void OnActive()
        {
            _service.SetPartialModel();
            if (_service.IsBeingBackedUp())
            {
                GoNext(true);
            }

            try
            {
                if (await Task.Run(async () =>
                {
                    return await _service.StartCollecting();
                }))
                {
                    // The argument is the negation of ShouldBeUploaded; a false result from
                    // StartCollecting leaves the wizard on this step.
                    GoNext(!_service.ShouldBeUploaded());
                }
            } 
            catch (OperationCanceledException)
            {
                // Clearing the shared state before returning means the restarted wizard sees none
                // of this run's values.
                _stateManager.Clear();
                GoInitialStep();
            }
            catch (Exception ex)
            {
                ShowErrorMessage(ex);
                _stateManager.Clear();
                GoInitialStep();
            }
        }

        private void ShowErrorMessage(Exception e)
        {
            var subject = Strings.GetString(Strings.StringIndex.ContactInformation);
            var touchMessage = Strings.GetString(Strings.StringIndex.ContactEmmc);
            var message = e.Message;

            // The error text is followed by a newline and an anchor tag that points at the
            // configured support notification setting, labelled with the contact string.
            message = string.Format("{0}\n<a href=\"{1}\">{2}</a>", message, AppSettings.SupportSystemNotification, touchMessage);

            MessageModalHandler.ShowError(new ErrorDisplaySettings(subject, message, e, ModalButtonType.OK) { ShowHelpButton = AppRunner.IsHelpTabAvailable });
        }
    }
}
