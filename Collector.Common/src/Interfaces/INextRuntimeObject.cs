/*
 * Identity shared by runtime objects: UUID, instance id and creation time.
 */
using System;

namespace Collector.Common.Interfaces
{
    public interface INextRuntimeObject
    {
        string Uuid { get; }
        string InstanceId { get; }
        DateTime CreationTimestamp { get; }
    }
}
