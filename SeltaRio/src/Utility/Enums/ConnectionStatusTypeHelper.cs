/*
 * Lists the connection statuses that can still be cancelled.
 */
namespace SeltaRio.Utility.Enums
{
    public static class ConnectionStatusTypeHelper
    {
        public static ConnectionStatusType[] GetCancellableStatusTypes()
        {
            // A new array is returned on each call, so callers may change it freely.
            return new ConnectionStatusType[]
            {
                ConnectionStatusType.PENDING,
                ConnectionStatusType.IN_PROGRESS,
            };
        }
    }
}
