/*
 * Reads a text file of servers into an observable list of names, taking the first comma-separated
 * field of each non-empty line.
 */
using System.Collections.ObjectModel;
using System.IO;

namespace SeltaRio.SyvoVel.ImportServerList.Impl;

/// <summary>
/// Concrete implementation of <see cref="IImportServerListModel"/>
/// </summary>
public class ImportServerListModel : IImportServerListModel
{
    const char FieldSeparator = ',';

    #region IImportServerListModel
    
    public ObservableCollection<string> ServerNames { get; } = new();

    /// <summary>
    /// Loads the selected server list file.
    /// </summary>
    public void ParseServerListFile(string filePath)
    {
        // Clearing first raises a Reset notification that empties a listening view model's rows.
        // This happens even when the path is empty and nothing is loaded, or when opening the file
        // then throws.
        ServerNames.Clear();

        if (string.IsNullOrEmpty(filePath))
            return;

        using(var reader = new StreamReader(filePath))
        {
            while(reader.Peek() >= 0)
            {
                var nextLine = reader.ReadLine();

                if(!string.IsNullOrEmpty(nextLine))
                {
                    var fields = nextLine.Split(FieldSeparator);

                    // ignore the other fields in this file
                    var serverName = fields[0].Trim();

                    if (serverName.Length > 0)
                        ServerNames.Add(serverName);
                }
            }
        }
    }
    #endregion
}
