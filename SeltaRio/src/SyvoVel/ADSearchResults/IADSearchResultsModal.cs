/*
 * The Active Directory search results dialog: ShowDialog returns true when servers were chosen.
 */
using SeltaRio.Controls.Modals;

namespace SeltaRio.SyvoVel.ADSearchResults
{
    public interface IADSearchResultsModal : IModalWindow
    {
    }
}
