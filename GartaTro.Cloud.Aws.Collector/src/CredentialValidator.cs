/*
 * Checks an access key pair against AWS by making one authenticated EC2 call,
 * DescribeAvailabilityZones, in us-west-1. On success IsValid returns true. Failures become
 * exceptions rather than false, so callers must handle AwsInvalidCredentialsException and
 * AwsConnectivityException.
 */
using System.Threading.Tasks;
using Amazon;
using Amazon.EC2;
using GartaTro.Cloud.Aws.Collector.Exceptions;
using GartaTro.Cloud.Aws.Collector.Extensions;

namespace GartaTro.Cloud.Aws.Collector
{
    public class CredentialValidator
    {
        private readonly string accesskeyId;
        private readonly string secretAccessKey;

        public CredentialValidator(string accessKeyId, string secretAccessKey)
        {
            accessKeyId.ThrowIfNullOrEmpty();
            secretAccessKey.ThrowIfNullOrEmpty();

            this.accesskeyId = accessKeyId;
            this.secretAccessKey = secretAccessKey;
        }

        public async Task<bool> IsValid()
        {
            try
            {
                using (var ec2Client = new AmazonEC2Client(accesskeyId, secretAccessKey, RegionEndpoint.USWest1))
                {
                    await ec2Client.DescribeAvailabilityZonesAsync().ConfigureAwait(false);
                }
                return true;
            }
            catch (Amazon.EC2.AmazonEC2Exception)
            {
                // AmazonEC2Exception derives from AmazonServiceException, so this catch must stay
                // first; any EC2 service error, not only a rejected key, is reported as invalid
                // credentials.
                throw new AwsInvalidCredentialsException();
            }
            catch (Amazon.Runtime.AmazonServiceException)
            {
                // Other service errors map to connectivity; exceptions outside
                // AmazonServiceException propagate unchanged.
                throw new AwsConnectivityException();
            }
        }
    }
}
