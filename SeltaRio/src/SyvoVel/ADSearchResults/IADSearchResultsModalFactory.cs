/*
 * Creates the modal that lists Active Directory search results through Get.
 */
namespace SeltaRio.SyvoVel.ADSearchResults
{
    public interface IADSearchResultsModalFactory
    {
        IADSearchResultsModal Get();
    }
}
