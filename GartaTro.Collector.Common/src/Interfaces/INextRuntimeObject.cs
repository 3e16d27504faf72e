using System;

namespace GartaTro.Collector.Common.Interfaces;

/// <summary>
/// Identity data common to runtime objects; RuntimeObjectBase supplies it.
/// </summary>
public interface INextRuntimeObject
{
    public string Uuid { get; }
    public string InstanceId { get; }
    public DateTime CreationTimestamp { get; }
    public ulong SequenceId { get; }
}
