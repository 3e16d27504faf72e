/*
 * Lists sort directions, with None as the zero default before Ascending and Descending.
 */
namespace SeltaRio.Utility.Enums.RapidDiscovery
{
    public enum SortDirection
    {
        None,
        Ascending,
        Descending
    }
}
