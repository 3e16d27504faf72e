/*
 * Builds error-modal settings on top of MessageDisplaySettingsBase. Each constructor also reports
 * the error to AppRunner.Telemetry, so creating an instance records telemetry even if it is never
 * shown. Constructors that take only an exception show the message from
 * AppRunner.UserFriendlyException. Every constructor that receives an exception keeps
 * AppRunner.ExceptionDetails in TechDetails. Constructors given only a title and message leave
 * TechDetails null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using GartaTro.Collector.Common;
using GartaTro.Collector.Common.Exceptions;
using SeltaRio.Models.MessageDisplaySettings.Interface;

namespace SeltaRio.Models.MessageDisplaySettings.Settings
{
    /// <summary>
    /// Contains information for displaying error messages.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class ErrorDisplaySettings : MessageDisplaySettingsBase
    {
        /// <summary>
        /// Without an exception, a GartaTroException is made from the title and message so
        /// telemetry still records the error.
        /// </summary>
        public ErrorDisplaySettings(string title, string message, ModalButtonType buttonType) : base(title, message, buttonType)
        {
            AppRunner.Telemetry.AddException(new GartaTroException(title, message));
        }

        /// <summary>
        /// The base constructor runs before this body, so UserFriendlyException(e) is evaluated
        /// first. Telemetry receives the original exception e, not the friendly one.
        /// </summary>
        public ErrorDisplaySettings(string title, Exception e, ModalButtonType buttonType) : base(title, AppRunner.UserFriendlyException(e).Message, buttonType)
        {
            TechDetails = AppRunner.ExceptionDetails(e);
            AppRunner.Telemetry.AddException(e);
        }

        public ErrorDisplaySettings(string title, string message, string defaultButtonText) : base(title, message, defaultButtonText)
        {
            AppRunner.Telemetry.AddException(new GartaTroException(title, message));
        }

        public ErrorDisplaySettings(string title, Exception e, string defaultButtonText) : base(title, AppRunner.UserFriendlyException(e).Message, defaultButtonText) 
        {
            TechDetails = AppRunner.ExceptionDetails(e);
            AppRunner.Telemetry.AddException(e);
        }
        /// <summary>
        /// The caller's message is shown as given. The exception td only supplies TechDetails and
        /// the telemetry entry.
        /// </summary>
        public ErrorDisplaySettings(string title, string message, Exception td, ModalButtonType buttonType) : base(title, message, buttonType)
        {
            TechDetails = AppRunner.ExceptionDetails(td);
            AppRunner.Telemetry.AddException(td);
        }

        public string TechDetails { get; set; }
        /// <summary>
        /// No constructor sets these display flags or the list, so they stay false or null until a
        /// caller assigns them.
        /// </summary>
        public bool ShowIgnoreFutureErrors { get; set; }
        public bool ShowHelpButton { get; set; }
        public string Instructions { get; set; }
        public bool ShowList { get; set; }
        public List<string> MyList { get; set; }
    }
}
