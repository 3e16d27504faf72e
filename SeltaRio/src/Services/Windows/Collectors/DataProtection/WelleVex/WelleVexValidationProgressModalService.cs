/*
 * Builds the view model for the WelleVex validation progress modal. It supplies localized title
 * and message text and a cancel button whose clicks go back to the controller's CancelModal.
 */
using DotNetPLog;
using SeltaRio.Controllers.Windows.Collectors.DataProtection.WelleVex;
using SeltaRio.Models.ViewModels.Modals.Workloads;
using SeltaRio.Services.Modals.Base;
using SeltaRio.Utility.CustomObjects;
using static DotNetPLog.Strings;

namespace SeltaRio.Services.Windows.Collectors.DataProtection.WelleVex
{
    /// <summary>
    /// Service for managing the WelleVex validation progress modal.
    /// </summary>
    public class WelleVexValidationProgressModalService : BaseModalService
    {
        /// <summary>
        /// Kept so the cancel button's lambda can call back into the controller that opened this
        /// modal.
        /// </summary>
        private readonly WelleVexValidationProgressModalController _controller;

        public WelleVexValidationProgressModalService(
            WelleVexValidationProgressModalController welleVexValidationProgressModalController)
        {
            _controller = welleVexValidationProgressModalController;
        }

        /// <summary>
        /// Builds a new view model on each call. The Cancel string serves as both the cancel
        /// button's text and CloseButtonText.
        /// </summary>
        public ProgressViewModel GetViewModel()
        {
            return new ProgressViewModel
            {
                Title = Strings.GetString(StringIndex.WelleVex_ValidationProgressTitle),
                Message = Strings.GetString(StringIndex.WelleVex_ValidationProgressMessage),
                CancelButton = new ButtonObject(o => _controller.CancelModal())
                {
                    Text = Strings.GetString(StringIndex.Button_Cancel),
                },
                CloseButtonText = Strings.GetString(StringIndex.Button_Cancel)
            };
        }
    }
}
