/*
 * Gives each runtime object a UTC creation time, a random GUID string and a readable id built from
 * a type prefix, an optional context and a process-wide sequence number.
 */
using Collector.Common.Interfaces;
using System;

namespace Collector.Common.Helper
{
    public abstract class RuntimeObjectBase : INextRuntimeObject
    {
        /// <summary>
        /// This counter is shared across all subclasses and is incremented under a lock, so
        /// concurrent construction gets distinct ids.
        /// </summary>
        private static ulong _instanceCounter = 0;
        private static readonly object _counterLock = new object();
        private static ulong NextCounter()
        {
            lock (_counterLock)
            {
                return ++_instanceCounter;
            }
        }
        /// <summary>
        /// A null prefix becomes "obj"; type "job", context "sync" and counter 7 give "job.sync.7",
        /// or "job.7" without a context.
        /// </summary>
        private static string UniqueId(string prefix, string context) => context == null ?
            $"{prefix ?? "obj"}.{NextCounter()}" :
            $"{prefix ?? "obj"}.{context}.{NextCounter()}";

        protected RuntimeObjectBase(string objectType, string contextName = null)
        {
            CreationTimestamp = System.DateTime.UtcNow;
            InstanceId = UniqueId(objectType, contextName);
            Uuid = Guid.NewGuid().ToString();
        }
        public string Uuid { get; }
        public string InstanceId { get; }
        public DateTime CreationTimestamp { get; }
    }
}
