/*
 * Gathers the manifest entries of one collection session into a list guarded by a lock, so entries
 * can be added from several threads while Count and Entries read consistent snapshots. Every Add
 * overload ends in the single-entry Add. That Add rejects entries from another session, and it
 * replaces or keeps an existing entry with the same Name and SourceInstance. It also widens the
 * start and end timestamps to include the entry's CreationTimestamp. The asynchronous overload
 * drains a BlockingCollection on a worker thread until the collection is completed or the token is
 * cancelled.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Collector.Common.Helper;
using Collector.Common.Interfaces;
using Collector.Next.Interfaces;
using Newtonsoft.Json.Linq;

namespace Collector.Next.Manifest
{
    /// <summary>
    /// Manifest contains one or more instances of a base type: ManifestEntry, which can be In-Memory, or Local File
    /// </summary>
    public class Manifest : RuntimeObjectBase, IManifest
    {
        /// <summary>
        /// Read and written only while holding _concurrentAdd.
        /// </summary>
        readonly List<IManifestEntryConsumable> _entries;
        readonly object _concurrentAdd = new object();

        #region IManifest Members

        public Manifest(ICollectorSessionInformation collectionSession)
            : base("Manifest")
        {
            Enforce.NotNull(collectionSession, "collectionSession");

            Session = collectionSession;

            _entries = new List<IManifestEntryConsumable>();

            // Sentinel values: the first Add sets both timestamps to that entry's time. An empty
            // manifest keeps start after end.
            CollectionStartTimestamp = DateTime.MaxValue;
            CollectionEndTimestamp = DateTime.MinValue;

            //initialize with object to simplify providers availability checks
            Settings = new JObject();
        }

        public Manifest(ICollectorSessionInformation collectionSession, IEnumerable<IManifestEntryConsumable> entries)
            : this(collectionSession)
        {
            Enforce.NotNull(entries, "entries");

            foreach (var manifestEntry in entries)
            {
                Add(manifestEntry);
            }
        }

        public Manifest(ICollectorSession collectionSession, IManifestEntryConsumable firstEntry) : this((ICollectorSessionInformation)collectionSession)
        {
            Enforce.NotNull(firstEntry, "firstEntry");

            Add(firstEntry);
        }

        public ICollectorSessionInformation Session { get; }

        public uint Count { get { lock (_concurrentAdd) return (uint) _entries.Count; } }

        /// <summary>
        /// Returns a copy made under the lock, so callers can enumerate it while other threads keep
        /// adding.
        /// </summary>
        public IEnumerable<IManifestEntryConsumable> Entries { get { lock (_concurrentAdd) return _entries.ToList(); } }

        public JObject Settings { get; }

        public DateTime CollectionStartTimestamp { get; private set; }

        public DateTime CollectionEndTimestamp { get; private set; }

        public void Add(IManifestEntryConsumable entry, bool overwriteIfExists = true)
        {
            // A null entry is silently ignored, whereas the collection overloads throw on a null
            // collection.
            if (entry == null) return;

            // Entries without a SourceInstance skip this check. Sessions are compared by
            // reference, because both operands are interface-typed.
            if (entry.SourceInstance != null && entry.SourceInstance.Session != Session)
            {
                throw new InvalidOperationException("Invalid entry. All entries must come from the same collection session");
            }

            lock (_concurrentAdd)
            {
                // Duplicates are matched on Name and SourceInstance together, so the same Name
                // from two sources is kept as two entries.
                var item = _entries.SingleOrDefault(q => q.Name == entry.Name && q.SourceInstance == entry.SourceInstance);
                if (item != null)
                {
                    // With overwriteIfExists false, the earlier entry wins and the new one is
                    // dropped without error or timestamp change.
                    if (!overwriteIfExists) return;

                    _entries.Remove(item);
                }

                // The range only widens: removing a replaced entry never narrows it, even if that
                // entry held the earliest or latest time.
                if (entry.CreationTimestamp < CollectionStartTimestamp)
                {
                    CollectionStartTimestamp = entry.CreationTimestamp;
                }
                if (entry.CreationTimestamp > CollectionEndTimestamp)
                {
                    CollectionEndTimestamp = entry.CreationTimestamp;
                }
                _entries.Add(entry);
            }
        }

        public void Add(IManifestConsumable entries, bool overwriteIfExists = true)
        {
            Enforce.NotNull(entries, "entries");

            Add(entries.Entries, overwriteIfExists);
        }

        public void Add(IEnumerable<IManifestEntryConsumable> entries, bool overwriteIfExists = true)
        {
            Enforce.NotNull(entries, "entries");

            foreach (var manifestEntry in entries)
            {
                Add(manifestEntry, overwriteIfExists);
            }
        }

        /// <summary>
        /// The loop blocks a pool thread until the producer calls CompleteAdding. Cancellation
        /// surfaces as OperationCanceledException. An item that is not an IManifestEntryConsumable
        /// fails the cast with InvalidCastException.
        /// </summary>
        public async Task Add(BlockingCollection<IManifestEntry> entries, CancellationToken cancellationToken, bool overwriteIfExists = true)
        {
            Enforce.NotNull(entries, "entries");

            await Task.Run(() =>
            {
                foreach (var manifestEntry in entries.GetConsumingEnumerable(cancellationToken))
                {
                    Add((IManifestEntryConsumable)manifestEntry, overwriteIfExists);
                }
            }, cancellationToken);
        }

        #endregion
    }
}
