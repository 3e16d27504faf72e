/*
 * Holds the title, message, default button caption and optional width for a message window, shared
 * by the error, info, success, warning and plain settings classes. Constructors taking a button
 * type pick the caption from it, and every constructor except the two-argument one replaces a
 * blank caption with the close text.
 */
using DotNetPLog;
using SeltaRio.Models.MessageDisplaySettings.Interface;
using GartaTro.Collector.Common;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace SeltaRio.Models.MessageDisplaySettings
{
    [ExcludeFromCodeCoverage]
    public class MessageDisplaySettingsBase : IMessageDisplaySettings
    {
        /// <summary>
        /// Maps the button type to a caption: OK gives the OK text, OKCancel the cancel text, and
        /// YesNo or any other value the close text.
        /// </summary>
        public MessageDisplaySettingsBase(string title, string message, ModalButtonType buttonType)
        {
            var defaultButtonText = "";

            switch (buttonType)
            {
                case ModalButtonType.OK:
                    defaultButtonText = Strings.GetString(Strings.StringIndex.Variable_OK);
                    break;

                case ModalButtonType.OKCancel:
                    defaultButtonText = Strings.GetString(Strings.StringIndex.Variable_Cancel);
                    break;

                case ModalButtonType.YesNo:
                default:
                    defaultButtonText = Strings.GetString(Strings.StringIndex.Variable_Close);
                    break;
            }

            Setup(title, message, defaultButtonText);
        }

        public MessageDisplaySettingsBase(string title, string message, string defaultButtonText)
        {
            Setup(title, message, defaultButtonText);
        }

        /// <summary>
        /// Display settings with only a title and a message, without a default button text.
        /// </summary>
        /// <param name="title">title of the modal to be rendered</param>
        /// <param name="message">message of the modal to be rendered</param>
        public MessageDisplaySettingsBase(string title, string message)
        {
            // Leaves DefaultButtonText null, since this Setup overload never assigns it.
            Setup(title, message);
        }

        /// <summary>
        /// Title property
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Message property
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Default button text property
        /// </summary>
        public string DefaultButtonText { get; set; }

        /// <summary>
        /// Custom Modal Width property
        /// </summary>
        public float CustomModalWidth { get; set; }          

        /// <summary>
        /// Setup method that takes the following args
        /// </summary>
        /// <param name="title"></param>
        /// <param name="message"></param>
        /// <param name="defaultButtonText"></param>
        private void Setup(string title, string message, string defaultButtonText)
        {
            // Null, empty or whitespace captions fall back to the close text, so a caller passing
            // a single space gets the close caption.
            if (String.IsNullOrWhiteSpace(defaultButtonText))
            {
                defaultButtonText = Strings.GetString(Strings.StringIndex.Variable_Close);
            }


            Title = title;
            Message = message;
            DefaultButtonText = defaultButtonText;
        }

        /// <summary>
        /// Setup method that takes the following args
        /// </summary>
        /// <param name="title"></param>
        /// <param name="message"></param>
        private void Setup(string title, string message)
        {
            // CustomModalWidth is set by neither Setup overload and stays 0 unless a caller
            // assigns it.
            Title = title;
            Message = message;
        }

    }
}
