/*
 * Holds the title, message and default button text shared by message modals. Every constructor
 * passes its values to a private Setup overload, which assigns the title and message. The
 * ModalButtonType constructor first turns the button type into localized text. The three-argument
 * Setup replaces null or whitespace button text with the no-text string. The two-argument
 * constructor leaves DefaultButtonText unset.
 */
using System.Diagnostics.CodeAnalysis;
using DotNetPLog;
using GartaTro.Collector.Common;
using SeltaRio.Models.MessageDisplaySettings.Interface;

namespace SeltaRio.Models.MessageDisplaySettings
{
    [ExcludeFromCodeCoverage]
    public class MessageDisplaySettingsBase : IMessageDisplaySettings
    {
        public MessageDisplaySettingsBase(string title, string message, ModalButtonType buttonType)
        {
            string defaultButtonText = "";
            // Ok and Close get their own strings, while NoButton and any other value fall through
            // to the no-text string.
            switch (buttonType)
            {
                case ModalButtonType.Ok:
                    defaultButtonText = Strings.GetString(Strings.StringIndex.Ok_Confirm);
                    break;
                case ModalButtonType.Close:
                    defaultButtonText = Strings.GetString(Strings.StringIndex.Close);
                    break;
                case ModalButtonType.NoButton:
                default:
                    defaultButtonText = Strings.GetString(Strings.StringIndex.ModalButtonType_NoText);
                    break;
            }

            Setup(title, message, defaultButtonText);
        }
        public MessageDisplaySettingsBase(string title, string message, string defaultButtonText)
        {
            Setup(title, message, defaultButtonText);
        }

        /// <summary>
        /// No button text is passed on, so DefaultButtonText stays null and skips the blank-text
        /// fallback.
        /// </summary>
        public MessageDisplaySettingsBase(string title, string message)
        {
            Setup(title, message);
        }

        public string Title { get; set; }
        public string Message { get; set; }
        public string DefaultButtonText { get; set; }
        /// <summary>
        /// No constructor sets this, so it stays 0 unless a caller assigns it.
        /// </summary>
        public float CustomModalWidth { get; set; }

        #region helpers

        private void Setup(string title, string message, string defaultButtonText)
        {
            // If a caller passes "" or spaces, for example, the button gets the no-text string
            // instead of an empty label.
            if (string.IsNullOrWhiteSpace(defaultButtonText))
            {
                defaultButtonText = Strings.GetString(Strings.StringIndex.ModalButtonType_NoText);
            }
            Title = title;
            Message = message;
            DefaultButtonText = defaultButtonText;
        }

        private void Setup(string title, string message)
        {
            Title = title;
            Message = message;
        }
        #endregion helpers
    }
}
