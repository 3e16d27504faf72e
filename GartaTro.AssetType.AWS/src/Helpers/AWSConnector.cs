using System;
using GartaTro.AssetType.AWS.Config;
using GartaTro.AssetType.AWS.Exceptions;
using GartaTro.Cloud.Aws.Collector;
using GartaTro.Cloud.Aws.Collector.Exceptions;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Common.Trace;

namespace GartaTro.AssetType.AWS.Helpers
{
    public class AWSConnector : IAWSConnector
    {
        private readonly AWSConfig _config;

        ITrace Trace { get; }

        public AWSConnector(ITrace traceLog, AWSConfig config)
        {
            Enforce.NotNull(config, nameof(config));

            Trace = new ContextLogger(traceLog, nameof(AWSConnector));
            _config = config;
        }

        public bool ValidateCredentials()
        {
            try
            {
                return new CredentialValidator(_config.AccessKey, _config.AccessKeySecret).IsValid().Result;
            }
            catch (AggregateException aex)
            {
                HandleException(aex.InnerException);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }

            return false;
        }

        /// <summary>
        /// Always throws, mapping each failure to a titled, user-facing error that keeps the cause.
        /// </summary>
        private void HandleException(Exception ex)
        {
            Trace.Error("AWS credential validation failed", ex);

            if (ex is AwsConnectivityException)
            {
                throw new AWSConnectorException(
                    "The connection failed to your AWS environment. This can be a network related error, the environment is not found or not accessible. Please verify your connection is enabled and try again.",
                    "Connection Error",
                    ex);
            }

            if (ex is AwsInvalidCredentialsException)
            {
                throw new AWSConnectorException(
                    "One or more of the credentials you entered are incorrect, please check these details and try again.",
                    "Authentication Failed",
                    ex);
            }

            throw new AWSConnectorException(
                "GartaTro was unable to collect from AWS due to unexpected error. Please retry, if this is unsuccessful contact GartaTro support.",
                "Error",
                ex);
        }
    }
}
