/*
 * Status outcomes; Undefined, listed first, is the zero default value.
 */
namespace GartaTro.Cloud.Aws.Collector.Utilities.Status
{
	public enum StatusType
	{
		Undefined,

		Skipped,

		Disabled,

		Success,

		Warning,

		Error
	}
}
