/*
 * A writable manifest built on the read-only IManifestConsumable view. Add accepts one entry, all
 * entries of another manifest, a sequence of entries, or entries taken asynchronously from a
 * BlockingCollection under a cancellation token. Every overload replaces an existing entry unless
 * overwriteIfExists is passed as false.
 */
using GartaTro.Collector.Common.Interfaces;
using Newtonsoft.Json.Linq;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace GartaTro.Collector.Next.Interfaces
{
    public interface IManifest : IManifestConsumable, INextRuntimeObject
    {
        void Add(IManifestEntryConsumable entry, bool overwriteIfExists = true);
        void Add(IManifestConsumable entries, bool overwriteIfExists = true);
        void Add(IEnumerable<IManifestEntryConsumable> entries, bool overwriteIfExists = true);
        Task Add(BlockingCollection<IManifestEntry> entries, CancellationToken cancellationToken, bool overwriteIfExists = true);
    }
}
