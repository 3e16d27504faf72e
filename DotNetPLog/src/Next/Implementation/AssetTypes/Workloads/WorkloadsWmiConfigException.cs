/*
 * An exception type for WMI configuration errors, with the three usual constructors: none, a
 * message, and a message with an inner exception.
 */
using System;
using DotNetPLog.Next.Implementation.AssetTypes.Workloads.Performance;

namespace DotNetPLog.Next.Implementation.AssetTypes.Workloads
{
    public class WorkloadsWmiConfigException: Exception
    {
        public WorkloadsWmiConfigException()
        {
        }

        public WorkloadsWmiConfigException(string message)
            : base(message)
        {
        }

        public WorkloadsWmiConfigException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
