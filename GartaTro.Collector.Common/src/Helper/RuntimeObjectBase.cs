using System;
using GartaTro.Collector.Common.Interfaces;

namespace GartaTro.Collector.Common.Helper;

/// <summary>
/// Gives each instance a GUID, a creation time and an id of the form type.context.sequence, e.g.
/// "obj.scan.3".
/// </summary>
public abstract class RuntimeObjectBase : INextRuntimeObject
{
    private static ulong _instanceCounter;
    private static string UniqueId(string prefix, string context, ulong sequenceId) => context == null ? $"{prefix ?? "obj"}.{sequenceId}" : $"{prefix ?? "obj"}.{context}.{sequenceId}";

    protected RuntimeObjectBase(string objectType, string contextName = null)
    {
        CreationTimestamp = DateTime.UtcNow;
        Uuid = Guid.NewGuid().ToString();
        // The counter is incremented atomically, so concurrent construction gets distinct
        // sequence ids.
        SequenceId = System.Threading.Interlocked.Increment(ref _instanceCounter);
        InstanceId = UniqueId(objectType, contextName, SequenceId);
    }
    public string Uuid { get; }

    public string InstanceId { get; }

    public DateTime CreationTimestamp { get; }
    
    public ulong SequenceId { get; }
}
