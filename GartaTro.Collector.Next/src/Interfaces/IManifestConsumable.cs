/*
 * The manifest view that consumers read: its session, an entry count, the collection start and end
 * timestamps, and the entries themselves.
 */
using System;
using System.Collections.Generic;

namespace GartaTro.Collector.Next.Interfaces
{
    /// <summary>
    /// Represents a way to describe an object that can be used as the input for an IConsumer
    /// </summary>
    public interface IManifestConsumable : GartaTro.Collector.Common.Interfaces.INextRuntimeObject
    {
        ICollectorSessionInformation Session { get; }
        /// <summary>
        /// Count is unsigned, so an empty manifest reports 0.
        /// </summary>
        uint Count { get; }
        System.DateTime CollectionStartTimestamp { get; }
        System.DateTime CollectionEndTimestamp { get; }
        IEnumerable<IManifestEntryConsumable> Entries { get; }
    }

}
