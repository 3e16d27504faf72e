/*
 * Gathers the entries of one collector session into a list kept under a single lock. Every Add
 * overload ends in the single-entry Add, which rejects entries whose source belongs to another
 * session and replaces or keeps an entry already held under the same name and source. The same
 * lock guards the start and end timestamps, which widen to cover each stored entry's creation
 * time. Entries hands out a copy of the list, so callers can enumerate it while other threads keep
 * adding.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.AssetType;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Next.Orchestrator;
using Newtonsoft.Json.Linq;

namespace GartaTro.Collector.Next.Manifest
{
    /// <summary>
    /// This class Abstracts the manifest Archive to hold data and provide handling to store the gather data. 
    /// </summary>
    
    public class Manifest : RuntimeObjectBase, IManifest
    {
        /// <summary>
        /// Every access to this list goes through _concurrentAdd; Entries returns a copy taken
        /// under the lock.
        /// </summary>
        readonly List<IManifestEntryConsumable> _entries;
        /// <summary>
        /// Guards both the entry list and the two collection timestamps, so a timestamp update and
        /// its list change are seen together.
        /// </summary>
        readonly object _concurrentAdd= new object();

        /// <inheritdoc />
        public Manifest(ICollectorSessionInformation collectionSession):base("Manifest",null)
        {
            Enforce.NotNull(collectionSession, nameof(collectionSession));
            this.Session = collectionSession;
            _entries = new List<IManifestEntryConsumable>();
            // Start begins at the largest date and end at the smallest, so the first entry stored
            // sets both; an entry created at 10:00 makes the range 10:00 to 10:00.
            CollectionStartTimestamp = DateTime.MaxValue;
            CollectionEndTimestamp = DateTime.MinValue;
            Settings = new JObject();
        }
        
        /// <inheritdoc />
        public Manifest(ICollectorSessionInformation collectionSession, IEnumerable<IManifestEntryConsumable> entries): this(collectionSession)
        {
            Enforce.NotNull(entries, nameof(entries));
            // Entries pass through Add, so the session check applies and a later entry with the
            // same name and source replaces an earlier one.
            foreach (var i in entries) Add(i);
        }

        /// <inheritdoc />
        public Manifest(ICollectorSession collectionSession, IManifestEntryConsumable firstEntry) : this((ICollectorSessionInformation)collectionSession)
        {
            // A null first entry throws here, whereas Add on its own silently ignores null.
            Enforce.NotNull(firstEntry, nameof(firstEntry));
            Add(firstEntry);
        }
        
        /// <inheritdoc  cref="IManifestInformation.Count" />
        public uint Count { get { lock (_concurrentAdd) return (uint)_entries.Count; } }
        
        /// <inheritdoc  cref="IManifestInformation.Entries" />
        public IEnumerable<IManifestEntryConsumable> Entries { get { lock (_concurrentAdd) return _entries.ToList(); } }

        /// <inheritdoc  cref="IManifestInformation.Settings" />
        public JObject Settings { get; }


        /// <inheritdoc  cref="IManifestInformation.CollectionStartTimestamp" />
        public DateTime CollectionStartTimestamp { get; private set; }
        
        /// <inheritdoc  cref="IManifestInformation.CollectionEndTimestamp" />
        public DateTime CollectionEndTimestamp { get; private set; }
        /// <inheritdoc  cref="IManifest.Add(IManifestEntryConsumable,bool)" />
        public void Add(IManifestEntryConsumable entry, bool overwriteIfExists = true)
        {
            // A null entry is ignored rather than raising an error.
            if (entry == null) return;
            // make sure the entry is from the same Session that this manifest belongs to. NO funny business
            if (entry.SourceInstance != null && entry.SourceInstance.Session != this.Session)
                throw new InvalidOperationException(
                    $"Invalid entry. All entries must come from the same collection session");

            lock (_concurrentAdd)
            {
                // An entry is the same as a stored one when its Name, which includes any target
                // folder, matches and its source is the same object; the replace-on-add rule keeps
                // at most one stored entry per such pair.
                var original = _entries.SingleOrDefault(item => item.Name == entry.Name && item.SourceInstance == entry.SourceInstance);
            
                if (original != null)
                {
                    // With overwrite off, the stored entry wins and neither the list nor the
                    // timestamps change.
                    if (!overwriteIfExists)
                        return;
                    // The replaced entry's creation time is not taken back out of the timestamp
                    // range, so the range can still cover it.
                    _entries.Remove(original);
                }
                if (entry.CreationTimestamp < this.CollectionStartTimestamp)
                    CollectionStartTimestamp = entry.CreationTimestamp;

                if (entry.CreationTimestamp > this.CollectionEndTimestamp)
                    CollectionEndTimestamp = entry.CreationTimestamp;

                // A replacing entry is appended at the end, so it moves to the back of the order
                // Entries returns.
                _entries.Add(entry);
            }
        }

        /// <inheritdoc  cref="IManifest" />
        public void Add(IManifestConsumable entries, bool overwriteIfExists = true)
        {
            Enforce.NotNull(entries, nameof(entries));
            Add(entries.Entries, overwriteIfExists);
        }
        /// <inheritdoc  cref="IManifest.Add(System.Collections.Generic.IEnumerable{GartaTro.Collector.Next.Interfaces.IManifestEntryConsumable},bool)" />
        public void Add(IEnumerable<IManifestEntryConsumable> entries, bool overwriteIfExists = true)
        {
            Enforce.NotNull(entries, nameof(entries));
            foreach (var e in entries)
            {
                Add(e, overwriteIfExists);
            }
        }

        /// <inheritdoc  cref="IManifest.Add(BlockingCollection{IManifestEntry},CancellationToken,bool)" />
        public async Task Add(BlockingCollection<IManifestEntry> entries, CancellationToken cancellationToken, bool overwriteIfExists = true)
        {
            Enforce.NotNull(entries, nameof(entries));
            // The loop runs on a pool thread and blocks there until the collection is marked
            // complete and drained, or until the token is cancelled, which surfaces as an
            // OperationCanceledException.
            await Task.Run(() =>
            {
                // Each item is cast to the consumable type, so an item that does not implement it
                // throws InvalidCastException and stops the loop.
                foreach (var i in entries.GetConsumingEnumerable(cancellationToken))
                    Add((IManifestEntryConsumable)i, overwriteIfExists);
            }, cancellationToken);
        }

        /// <summary>
        /// The Collector Session that this Manifest belongs to
        /// </summary>
        public ICollectorSessionInformation Session { get; }
    }
}
