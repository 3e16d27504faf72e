/*
 * Backs the credentials dialog: user name and password fields, localized title, notes and button
 * texts, OK and Cancel commands, and an optional SSL warning. Unlike most modal view models here
 * it does not extend INotifyPropertyChanged, so its plain string properties notify the view only
 * if the implementation adds that.
 */
using SeltaRio.Controls.Modals;
using SeltaRio.Models.Classes;
using System;
using System.Windows.Input;

namespace SeltaRio.SyvoVel.LoginCredentials
{
    /// <summary>
    /// Password is a SecureStringField, and the modal and factory likewise pass passwords as
    /// SecureString.
    /// </summary>
    public interface ILoginCredentialsViewModel
        : IModalViewModel,
          IDisposable
    {
        /// <summary>
        /// Username
        /// </summary>
        StringField UserName { get; set; }

        /// <summary>
        /// Password
        /// </summary>
        SecureStringField Password { get; set; }

        /// <summary>
        /// Gets or sets the localized title string.
        /// </summary>
        string Title { get; set; }

        /// <summary>
        /// Gets or sets the localized notes paragraph.
        /// </summary>
        string Notes { get; set; }

        /// <summary>
        /// Gets or sets the OK button text.
        /// </summary>
        string OkButtonText { get; set; }

        /// <summary>
        /// Gets or sets the cancel button text.
        /// </summary>
        string CancelButtonText { get; set; }

        /// <summary>
        /// Gets or sets the proceed command.
        /// </summary>
        ICommand OK { get; set; }

        /// <summary>
        /// Gets or sets the cancel command.
        /// </summary>
        ICommand Cancel { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the SSL wanring should be rendered.
        /// </summary>
        bool ShowSslWarning { get; set; }

        /// <summary>
        /// Gets or sets the text that warns users about SSL connection issues.
        /// </summary>
        string SslWarningText { get; set; }
    }
}
