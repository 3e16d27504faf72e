/*
 * Status shared across threads that only moves forward through StatusType values and serializes as
 * the name of its current value.
 */
using GartaTro.Cloud.Aws.Collector.Utilities.Newtonsoft;
using Newtonsoft.Json;

namespace GartaTro.Cloud.Aws.Collector.Utilities.Status
{
    [JsonConverter(typeof(ToStringJsonConverter))]
    public class StatusState
    {
        private readonly object _lockObject = new object();

        public StatusState(StatusType defaultStatus)
        {
            Value = defaultStatus;
        }

        public StatusType Value { get; private set; }

        public void SetStatus(StatusType newStatus)
        {
            // The comparison uses the enum's underlying order, so equal or lower values are
            // ignored. The unlocked check skips the lock for no-op updates, and the check inside
            // the lock stops a racing thread from lowering a value another thread has just raised.
            if (newStatus > Value)
            {
                lock (_lockObject)
                {
                    if (newStatus > Value)
                    {
                        Value = newStatus;
                    }
                }
            }
        }

        public override string ToString()
        {
            return Value.ToString();
        }
    }
}
