// The set of dedup page hashes shared by every path of a scan. The upper 16 bits of a hash pick a
// trie slot; a slot keeps its lower 16 bits in a sorted array (binary search) and turns into a
// 65536-bit map once the array would pass 4096 entries (8 KB either way), so millions of hashes stay
// compact. Not thread-safe: callers hold a lock.
using System;

namespace GartaTro.AssetType.Dossier.Orchestrator.Utility
{
    public class OptimizedBinaryTrieHash
    {
        private const int MaxSortedEntries = 4096;

        private readonly Slot[] _slots = new Slot[65536];

        /// <summary>
        /// Returns true when the hash was already in the set; otherwise adds it and returns false.
        /// </summary>
        public bool ContainsOrAdd(uint hash)
        {
            var slot = _slots[hash >> 16] ?? (_slots[hash >> 16] = new Slot());
            var low = (ushort)hash;

            if (slot.Bits != null)
            {
                ulong mask = 1UL << (low & 63);
                if ((slot.Bits[low >> 6] & mask) != 0)
                {
                    return true;
                }

                slot.Bits[low >> 6] |= mask;
                return false;
            }

            int index = Array.BinarySearch(slot.Sorted, 0, slot.Count, low);
            if (index >= 0)
            {
                return true;
            }

            if (slot.Count == MaxSortedEntries)
            {
                slot.Bits = new ulong[1024];
                for (int i = 0; i < slot.Count; i++)
                {
                    slot.Bits[slot.Sorted[i] >> 6] |= 1UL << (slot.Sorted[i] & 63);
                }

                slot.Bits[low >> 6] |= 1UL << (low & 63);
                slot.Sorted = null;
                return false;
            }

            index = ~index;
            if (slot.Count == slot.Sorted.Length)
            {
                Array.Resize(ref slot.Sorted, Math.Min(MaxSortedEntries, slot.Sorted.Length * 2));
            }

            Array.Copy(slot.Sorted, index, slot.Sorted, index + 1, slot.Count - index);
            slot.Sorted[index] = low;
            slot.Count++;
            return false;
        }

        private class Slot
        {
            public ushort[] Sorted = new ushort[4];
            public int Count;
            public ulong[] Bits;
        }
    }
}
