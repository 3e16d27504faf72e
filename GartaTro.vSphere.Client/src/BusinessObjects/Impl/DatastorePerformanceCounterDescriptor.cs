/*
 * Lists seven datastore performance counters in group.counter.rollup form, all with average
 * rollups, covering read and write counts, latencies, read and write rates, and outstanding I/O. A
 * new array is built on each read.
 */
namespace GartaTro.vSphere.Client.BusinessObjects.Impl
{
    public class DatastorePerformanceCounterDescriptor : IPerformanceCounterDescriptor
    {
        public string[] Counters => new []
        {
            "datastore.numberReadAveraged.average",
            "datastore.numberWriteAveraged.average",
            "datastore.totalReadLatency.average",
            "datastore.totalWriteLatency.average",
            "datastore.read.average",
            "datastore.write.average",
            "datastore.outstandingIOs.average"
        };
    }
}
