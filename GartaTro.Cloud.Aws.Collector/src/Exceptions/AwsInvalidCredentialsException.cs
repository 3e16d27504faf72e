using System;
namespace GartaTro.Cloud.Aws.Collector.Exceptions
{
    /// <summary>
    /// Thrown when connecting to AWS using incorrect credentials
    /// </summary>
    public class AwsInvalidCredentialsException : Exception
    {
    }
}
