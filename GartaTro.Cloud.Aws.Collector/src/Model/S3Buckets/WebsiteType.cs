/*
 * Classifies an S3 bucket's website setting; Disabled is the zero default.
 */
namespace GartaTro.Cloud.Aws.Collector.Model.S3Buckets
{
	public enum WebsiteType
	{
		Disabled,

		Enabled,

		Redirect
	}
}
