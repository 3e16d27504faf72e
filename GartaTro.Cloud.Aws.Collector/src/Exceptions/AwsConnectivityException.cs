using System;
namespace GartaTro.Cloud.Aws.Collector.Exceptions
{
    /// <summary>
    /// Used to represent an arbitrary error while connecting to AWS
    /// </summary>
    public class AwsConnectivityException : Exception
    {
    }
}
