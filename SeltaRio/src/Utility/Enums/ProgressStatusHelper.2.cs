/*
 * Singleton parsing and validation helper for ProgressStatus, with no extra members.
 */
namespace SeltaRio.Utility.Enums
{
	public sealed class ProgressStatusHelper : EnumHelper<ProgressStatusHelper, ProgressStatus>
	{
		private ProgressStatusHelper() : base("Progress Status") { }
	}
}
