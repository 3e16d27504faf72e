/*
 * Static entry points that open the error, warning, info, success and message modals and return
 * their results. Each one creates a fresh controller, loads the settings into it, then runs it
 * modally, so LoadSettings always comes before RunModal. A null settings object never reaches its
 * controller. ShowError swaps in a generic error, and the other four show that error modal instead
 * and return a result marked Error.
 */
using SeltaRio.Controllers.Modals.MessageModals;
using SeltaRio.Controllers.Modals.Generic;
using SeltaRio.Models.MessageDisplaySettings.Result;
using SeltaRio.Models.MessageDisplaySettings.Settings;
using SeltaRio.Utility.Enums.MessageDisplay;
using System.Diagnostics.CodeAnalysis;
using DotNetPLog;
using GartaTro.Collector.Common;

namespace SeltaRio.Utility.Handler
{
    [ExcludeFromCodeCoverage]
    public static class MessageModalHandler
    {
        public static ErrorModalResult ShowError(ErrorDisplaySettings settings)
        {
            // Null settings still produce a visible error modal with default text and an Ok
            // button, so this method always shows something and returns the error controller's
            // result.
            if (settings == null)
            {
                settings = new ErrorDisplaySettings("Process Error",
                    "There was an error while processing the Error Display.",
                    ModalButtonType.Ok);
            }

            var modalController = new ErrorModalController();
            modalController.LoadSettings(settings);
            return modalController.RunModal();
        }

        public static WarningModalResult ShowWarning(WarningDisplaySettings settings)
        {
            if (settings == null)
            {
                // The fallback error modal's own result is discarded; the caller sees only the
                // Error return type below and can tell from it that no warning was shown.
                ShowError(new ErrorDisplaySettings("Process Error",
                    "There was an error while processing the Warning Display.",
                    Strings.GetString(Strings.StringIndex.Ok)));

                return new WarningModalResult
                {
                    ReturnType = WarningModalReturnType.Error
                };
            }

            var modalController = new WarningModalController();
            modalController.LoadSettings(settings);
            return modalController.RunModal();
        }

        public static InfoModalResult ShowInfo(InfoDisplaySettings settings)
        {
            if (settings == null)
            {
                // Null handling matches ShowWarning: an error modal stands in for the information
                // modal, and the result carries InfoModalReturnType.Error.
                ShowError(new ErrorDisplaySettings("Process Error",
                    "There was an error while processing the Information Display.",
                    Strings.GetString(Strings.StringIndex.Ok)));

                return new InfoModalResult
                {
                    ReturnType = InfoModalReturnType.Error
                };
            }

            var modalController = new InfoModalController();
            modalController.LoadSettings(settings);
            return modalController.RunModal();
        }

        public static SuccessModalResult ShowSuccess(SuccessDisplaySettings settings)
        {
            if (settings == null)
            {
                // Callers should read SuccessModalReturnType.Error as meaning that the success
                // modal never appeared and the generic error was shown instead.
                ShowError(new ErrorDisplaySettings("Process Error",
                    "There was an error while processing the Success Display.",
                    Strings.GetString(Strings.StringIndex.Ok)));

                return new SuccessModalResult
                {
                    ReturnType = SuccessModalReturnType.Error
                };
            }

            var modalController = new SuccessModalController();
            modalController.LoadSettings(settings);
            return modalController.RunModal();
        }

        public static MessageModalResult ShowMessage(MessageDisplaySettings settings)
        {
            if (settings == null)
            {
                // For null settings the Error return type is the only signal; the plain message
                // modal is not shown.
                ShowError(new ErrorDisplaySettings("Process Error",
                    "There was an error while processing the Message Display.",
                    Strings.GetString(Strings.StringIndex.Ok)));

                return new MessageModalResult
                {
                    ReturnType = MessageModalReturnType.Error
                };
            }

            var modalController = new MessageModalController();
            modalController.LoadSettings(settings);
            return modalController.RunModal();
        }
    }
}
