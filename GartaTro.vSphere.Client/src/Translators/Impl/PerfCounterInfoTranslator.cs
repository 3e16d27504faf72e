/*
 * Converts a performance counter description into the program's record. Group and name come from
 * their info keys, the rollup type from its enum name and the counter id from the key, while the
 * statistics type is mapped onto the program's own enum.
 */
using GartaTro.vSphere.Client.DomainObjects;
using GartaTro.vSphere.Proxy;
using Microsoft.Extensions.Logging;

namespace GartaTro.vSphere.Client.Translators.Impl
{
    public class PerfCounterInfoTranslator : IPerfCounterInfoTranslator
    {
        private readonly ILogger<PerfCounterInfoTranslator> _logger;

        public PerfCounterInfoTranslator(ILogger<PerfCounterInfoTranslator> logger)
        {
            _logger = logger;
        }

        public DomainObjects.PerfCounterInfo Translate(Proxy.PerfCounterInfo proxyPerfCounterInfo)
        {
            return new DomainObjects.PerfCounterInfo
            {
                Group = proxyPerfCounterInfo.groupInfo.key,
                Name = proxyPerfCounterInfo.nameInfo.key,
                RollupType = proxyPerfCounterInfo.rollupType.ToString(),
                StatisticsType = TranslateStatisticsType(proxyPerfCounterInfo.statsType),
                CounterId = proxyPerfCounterInfo.key,
            };
        }

        private PerfStatisticsType TranslateStatisticsType(PerfStatsType proxyStatsType)
        {
            // absolute, delta and rate map one to one. Any other value is logged as a warning and
            // treated as Rate, so a record is still produced.
            switch (proxyStatsType)
            {
                case PerfStatsType.absolute:
                    return PerfStatisticsType.Absolute;
                case PerfStatsType.delta:
                    return PerfStatisticsType.Delta;
                case PerfStatsType.rate:
                    return PerfStatisticsType.Rate;
                default:
                    _logger.LogWarning("Unknown PerfStatsType: {ProxyStatsType}. Defaulting to Rate.", proxyStatsType);
                    return PerfStatisticsType.Rate;
            }
        }
    }
}
