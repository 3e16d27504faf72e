/*
 * Error window settings whose every constructor also reports to telemetry. Overloads taking a
 * message string log a GartaTroException built from title and message; overloads taking an
 * exception show AppRunner's user-friendly message, keep the full details in TechDetails and log
 * the original exception. The remaining flags and the list stay false or null until the caller
 * sets them.
 */
using SeltaRio.Models.MessageDisplaySettings.Settings;
using SeltaRio.Utility;

using GartaTro.Collector.Common;
using GartaTro.Collector.Common.Exceptions;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace SeltaRio.Models.MessageDisplaySettings.Settings
{ 
    [ExcludeFromCodeCoverage]
    public class ErrorDisplaySettings : MessageDisplaySettingsBase
    { 
        public ErrorDisplaySettings(string title, string message, ModalButtonType buttonType = ModalButtonType.OK) : base(title, message, buttonType)
        {
            // Log the exception to telemetry
            AppRunner.Telemetry.AddException(new GartaTroException(title, message));
        }

        /// <summary>
        /// The base constructor runs first with the friendly message and picks the caption; then
        /// the body fills TechDetails from the same exception.
        /// </summary>
        public ErrorDisplaySettings(string title, Exception e, ModalButtonType buttonType = ModalButtonType.OK) : base(title, AppRunner.UserFriendlyException(e).Message, buttonType)
        {
            TechDetails = AppRunner.ExceptionDetails(e);

            // Log the exception to telemetry
            AppRunner.Telemetry.AddException(e);
        }

        public ErrorDisplaySettings(string title, string message, string defaultButtonText) : base(title, message, defaultButtonText)
        {
            // Log the exception to telemetry
            AppRunner.Telemetry.AddException(new GartaTroException(title, message));
        }

        public ErrorDisplaySettings(string title, Exception e, string defaultButtonText) : base(title, AppRunner.UserFriendlyException(e).Message, defaultButtonText)
        {
            TechDetails = AppRunner.ExceptionDetails(e);

            // Log the exception to telemetry
            AppRunner.Telemetry.AddException(e);
        }

        /// <summary>
        /// Here the caller's own message is shown unchanged; the exception only feeds TechDetails
        /// and telemetry.
        /// </summary>
        public ErrorDisplaySettings(string title, string message, Exception td, ModalButtonType buttonType) : base(title, message, buttonType)
        {
            TechDetails = AppRunner.ExceptionDetails(td); 

            AppRunner.Telemetry.AddException(td);
        }

        /// <summary>
        /// TechDetails property
        /// </summary>
        public string TechDetails { get; set; }

        /// <summary>
        /// ShowIgnoreFutureErrors property
        /// </summary>
        public bool ShowIgnoreFutureErrors { get; set; }

        /// <summary>
        /// ShowHelpButton property
        /// </summary>
        public bool ShowHelpButton { get; set; }

        /// <summary>
        /// Instructions property
        /// </summary>
        public string Instructions { get; set; }

        /// <summary>
        /// ShowList property
        /// </summary>
        public bool ShowList { get; set; }

        /// <summary>
        /// MyList property
        /// </summary>
        public List<string> MyList { get; set; }
    }
}
