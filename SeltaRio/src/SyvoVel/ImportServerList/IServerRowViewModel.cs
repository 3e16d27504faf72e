/*
 * Describes one imported server row: the server name, whether it is selected, and a Windows or
 * Linux choice kept as two bool flags. Change notification keeps the checkbox and option controls
 * in step with these values.
 */
using System.ComponentModel;

namespace SeltaRio.SyvoVel.ImportServerList
{
    /// <summary>
    /// A separate type from the ADSearchResults row interface of the same name.
    /// </summary>
    public interface IServerRowViewModel :
          INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets a value indicating whether the server is selected to be added.
        /// </summary>
        bool IsSelected { get; set; }

        /// <summary>
        /// Gets or sets a value indicating if the server is a windows server.
        /// </summary>
        // false indicates not windows so assumed to be linux
        bool Windows { get; set; }

        /// <summary>
        /// Gets or sets a value indicating if the server is a linux server.
        /// </summary>
        // false indicates not linux so assumed to be windows
        bool Linux { get; set; }

        /// <summary>
        /// Gets or sets the server name.
        /// </summary>
        string ServerName { get; set; }

        // used to bundle windows and linux options together
        string RadioGroupName { get; set; }
    }
}
