/*
 * A plain settable pair of an access key id and its secret access key.
 */
namespace GartaTro.Cloud.Aws.Collector.Model
{
	public class Credentials
	{
		public string AccessKeyId { get; set; }
		public string SecretAccessKey { get; set; }
	}
}
