/*
 * Describes one Active Directory search result row: server name, operating system and a selection
 * flag, with change notification so the bound checkbox stays in step.
 */
using System;
using System.ComponentModel;

namespace SeltaRio.SyvoVel.ADSearchResults
{
    /// <summary>
    /// A separate type from the import-list row interface of the same name.
    /// </summary>
    public interface IServerRowViewModel :
          INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets a value indicating whether the server is selected to be added.
        /// </summary>
        bool IsSelected { get; set; }

        /// <summary>
        /// Gets or sets a server name.
        /// </summary>
        string ServerName { get; set; }

        /// <summary>
        /// Gets or sets a server operating system.
        /// </summary>
        string OperatingSystem { get; set; }
    }
}
