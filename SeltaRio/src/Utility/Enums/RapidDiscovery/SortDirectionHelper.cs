/*
 * Advances a sort direction through a fixed three-step cycle.
 */
namespace SeltaRio.Utility.Enums.RapidDiscovery
{
    public static class SortDirectionHelper
    {
        public static SortDirection GetNextDirection(this SortDirection currentDirection)
        {
            // None goes to Ascending, Ascending to Descending and Descending back to None; an
            // undefined value restarts the cycle at None.
            switch(currentDirection)
            {
                case SortDirection.None:
                    return SortDirection.Ascending;
                case SortDirection.Ascending:
                    return SortDirection.Descending;
                case SortDirection.Descending:
                    return SortDirection.None;
                default:
                    return SortDirection.None;
            }
        }
    }
}
