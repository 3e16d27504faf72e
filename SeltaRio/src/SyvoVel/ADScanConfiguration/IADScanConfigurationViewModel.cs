/*
 * Binds the Active Directory scan dialog. It holds editable fields for the domain, the AD server,
 * credential prompting and servers-only filtering, along with localized texts and the Scan and
 * Cancel commands. It raises property changes for the view and can be disposed.
 */
using SeltaRio.Controls.Modals;
using SeltaRio.Models.Classes;
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace SeltaRio.SyvoVel.ADScanConfiguration
{
    public interface IADScanConfigurationViewModel
        : IModalViewModel,
          IDisposable,
          INotifyPropertyChanged
    {
        /// <summary>
        /// Optional Active Directory server to query, held in a StringField so the view can bind to
        /// it.
        /// </summary>
        StringField ActiveDirectoryServer { get; set; }

        /// <summary>
        /// Gets or sets the domain to scan.
        /// </summary>
        StringField Domain { get; set; }

        /// <summary>
        /// Bound credential-prompt choice, held in a Field&lt;bool&gt; so the view can bind to it;
        /// the modal exposes the plain bool ShouldPromptForCredentials.
        /// </summary>
        Field<bool> PromptForCredentials { get; set; }

        /// <summary>
        /// Bound servers-only choice; ScanActiveDirectory's serversOnly parameter notes that false
        /// returns all computers rather than only servers.
        /// </summary>
        Field<bool> ServersOnly { get; set; }

        /// <summary>
        /// Gets or sets the localized title string.
        /// </summary>
        string Title { get; set; }

        /// <summary>
        /// Gets or sets the localized notes paragraph.
        /// </summary>
        string Notes { get; set; }

        /// <summary>
        /// Gets or sets the Scan button text.
        /// </summary>
        string ScanButtonText { get; set; }

        /// <summary>
        /// Gets or sets the cancel button text.
        /// </summary>
        string CancelButtonText { get; set; }

        /// <summary>
        /// Gets or sets the Scan button command.
        /// </summary>
        ICommand Scan { get; set; }

        /// <summary>
        /// Gets or sets the Cancel button command.
        /// </summary>
        ICommand Cancel { get; set; }
    }
}
