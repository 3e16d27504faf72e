using Collector.Common.Interfaces;
using System;

namespace Collector.Common.Helper
{
    public abstract class RuntimeObjectBase : INextRuntimeObject
    {
        /// <summary>
        /// This counter is shared across all subclasses and is incremented without locking, so
        /// concurrent construction can repeat an id.
        /// </summary>
        private static ulong _instanceCounter = 0;
        /// <summary>
        /// A null prefix becomes "obj". For example, ("disk", null) gives "disk.1" and (null, "c")
        /// gives "obj.c.2".
        /// </summary>
        private static string UniqueId(string prefix, string context) => context == null ?
            $"{prefix ?? "obj"}.{++_instanceCounter}" :
            $"{prefix ?? "obj"}.{context}.{++_instanceCounter}";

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
