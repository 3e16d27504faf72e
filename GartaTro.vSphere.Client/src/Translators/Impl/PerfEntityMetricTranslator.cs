/*
 * Converts a performance sample set into the program's record, translating the sample timestamps
 * and intervals and each metric series separately. A null input at the metric, sample array or
 * series array level yields null in the output. Series values are kept as strings so integer and
 * CSV series share one shape, with ValueType telling them apart.
 */
using System;
using System.Linq;
using GartaTro.vSphere.Client.DomainObjects;
using GartaTro.vSphere.Proxy;

namespace GartaTro.vSphere.Client.Translators.Impl
{
    public class PerfEntityMetricTranslator : IPerfEntityMetricTranslator
    {
        public DomainObjects.PerfEntityMetric Translate(Proxy.PerfEntityMetric proxyMetric)
        {
            if (proxyMetric == null)
            {
                return null;
            }

            return new DomainObjects.PerfEntityMetric
            {
                SampleInfo = TranslateSampleInfo(proxyMetric.sampleInfo),
                Values = TranslateMetricSeries(proxyMetric.value)
            };
        }

        private DomainObjects.PerfSampleInfo[] TranslateSampleInfo(Proxy.PerfSampleInfo[] proxySampleInfo)
        {
            if (proxySampleInfo == null)
            {
                return null;
            }

            // Sample order is preserved, one output entry per input sample.
            return proxySampleInfo.Select(sample => new DomainObjects.PerfSampleInfo
            {
                Timestamp = sample.timestamp,
                Interval = sample.interval
            }).ToArray();
        }

        private DomainObjects.PerfMetricSeries[] TranslateMetricSeries(Proxy.PerfMetricSeries[] proxyMetricSeries)
        {
            if (proxyMetricSeries == null)
            {
                return null;
            }

            // Each series is translated on its own, keeping the input order.
            return proxyMetricSeries.Select(series => TranslateSingleMetricSeries(series)).ToArray();
        }

        private DomainObjects.PerfMetricSeries TranslateSingleMetricSeries(Proxy.PerfMetricSeries proxySeries)
        {
            var result = new DomainObjects.PerfMetricSeries
            {
                CounterId = proxySeries.id.counterId,
                Instance = proxySeries.id.instance,
                Value = TranslateValues(proxySeries)
            };

            // Determine value type based on the proxy type
            if (proxySeries is PerfMetricIntSeries)
            {
                result.ValueType = PerfMetricSeriesValueType.Int;
            }
            else if (proxySeries is PerfMetricSeriesCSV)
            {
                result.ValueType = PerfMetricSeriesValueType.Csv;
            }

            // A series that is neither an integer nor a CSV series keeps the default ValueType and
            // a null Value.
            return result;
        }

        private string[] TranslateValues(Proxy.PerfMetricSeries proxySeries)
        {
            switch (proxySeries)
            {
                case PerfMetricIntSeries intSeries:
                    // An integer series [10, 25] becomes ["10", "25"]; a null value array stays
                    // null.
                    return intSeries.value?.Select(value => value.ToString()).ToArray();

                case PerfMetricSeriesCSV csvSeries:
                    // A CSV series is not split: "10,25" becomes the single element ["10,25"].
                    return new[] { csvSeries.value };

                default:
                    return null;
            }
        }
    }
}
