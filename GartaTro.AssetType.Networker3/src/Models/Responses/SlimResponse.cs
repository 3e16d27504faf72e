/*
 * Accumulates a running count and the deserialized items across windowed requests.
 */
using System.Collections.Generic;

namespace GartaTro.AssetType.Networker3.Models.Responses
{
    internal class SlimResponse<T>
    {
        public int Count { get; set; }
        public List<T> Items { get; set; }
    }
}
