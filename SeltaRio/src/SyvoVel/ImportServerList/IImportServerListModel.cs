/*
 * Parses a server list file with one server per line and exposes the server names as an
 * observable, get-only collection.
 */
using System.Collections.ObjectModel;

namespace SeltaRio.SyvoVel.ImportServerList
{
    public interface IImportServerListModel
    {
        ObservableCollection<string> ServerNames { get; }

        /// <summary>
        /// Parse a text file to try and determine the OS of servers with each
        /// one listed on their own line.
        /// </summary>
        void ParseServerListFile(string filePath);
    }
}
