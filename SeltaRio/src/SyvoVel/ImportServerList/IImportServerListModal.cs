/*
 * Modal window for importing a server list, exposing the rows the user selected.
 */
using SeltaRio.Controls.Modals;
using System.Collections.Generic;

namespace SeltaRio.SyvoVel.ImportServerList
{
    public interface IImportServerListModal : IModalWindow
    {
        IReadOnlyList<IServerRowViewModel> SelectedServers { get; }
    }
}
