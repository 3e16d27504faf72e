/*
 * Sort order. None is 0, so an unset field means neither direction.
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
