/*
 * Lists the cancellable connection statuses, PENDING and IN_PROGRESS, as a new array on each call.
 */
namespace SeltaRio.Utility.Enums
{
	public static class ConnectionStatusTypeHelper
	{
		public static ConnectionStatusType[] GetCancellableStatusTypes()
		{
			return new ConnectionStatusType[]
			{
				ConnectionStatusType.PENDING,
				ConnectionStatusType.IN_PROGRESS
			};
		}
	}
}
