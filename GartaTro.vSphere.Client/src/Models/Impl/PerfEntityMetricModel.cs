/*
 * Runs one performance query against the server for a single entity and returns the results as
 * domain PerfEntityMetric objects. Get copies the domain query spec into a one-element proxy
 * PerfQuerySpec array, filling in defaults for the interval and sample count. It takes the
 * performance manager reference and the service port from the client session model and sends
 * QueryPerf. Translate then converts each returned entity metric through the injected translator,
 * logs timing for large replies, and turns a null reply into an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GartaTro.vSphere.Client.DomainObjects;
using GartaTro.vSphere.Client.Translators;
using Microsoft.Extensions.Logging;
using ManagedObjectReference = GartaTro.vSphere.Proxy.ManagedObjectReference;

namespace GartaTro.vSphere.Client.Models.Impl;

/// <summary>
/// Model responsible for coordinating retrieval and translation of performance entity metrics.
/// </summary>
public class PerfEntityMetricModel : IPerfEntityMetricModel
{
    /// <summary>
    /// Interval id sent when the caller's spec leaves IntervalId null.
    /// </summary>
    private const int DefaultIntervalId = 20;
    /// <summary>
    /// Sample count sent when the caller's spec leaves MaxSample null, which limits the reply to
    /// one sample per metric.
    /// </summary>
    private const int DefaultMaxSample = 1;
        
    /// <summary>
    /// perf metric translator
    /// </summary>
    private readonly IPerfEntityMetricTranslator _translator;

    /// <summary>
    /// The client session model
    /// </summary>
    private readonly IClientSessionModel _clientSessionModel;

    /// <summary>
    /// Performance metric logger
    /// </summary>
    private readonly ILogger<PerfEntityMetricModel> _logger;

    /// <summary>
    /// Initializes a new instance of the <see cref="PerfEntityMetricModel" /> class.
    /// </summary>
    /// <param name="translator">Business to presentation transformation and vice versa.</param>
    /// <param name="clientSessionModel"></param>
    /// <param name="logger"></param>
    public PerfEntityMetricModel(IPerfEntityMetricTranslator translator, IClientSessionModel clientSessionModel, ILogger<PerfEntityMetricModel> logger)
    {
        _translator = translator;
        _clientSessionModel = clientSessionModel;
        _logger = logger;
    }
        
    /// <summary>
    /// Queries performance metrics for the specified entity and translates the results.
    /// </summary>
    /// <param name="session"></param>
    /// <param name="perfQuerySpec"></param>
    /// <returns>A list of translated performance entity metrics.</returns>
    public async Task<List<PerfEntityMetric>> Get(IClientSession session, IPerfQuerySpec perfQuerySpec)
    {
        _logger.LogInformation("Starting performance entity metric query for entity {EntityType}:{EntityValue}", 
            perfQuerySpec.Entity.Type, perfQuerySpec.Entity.Value);

        // The server call takes an array of specs, but this method always sends exactly one, built
        // from the single domain spec. Each domain metric id becomes a proxy PerfMetricId with the
        // same counter id and instance string.
        var performanceQuerySpec = new Proxy.PerfQuerySpec[]
        {
            new Proxy.PerfQuerySpec()
            {
                entity = new ManagedObjectReference()
                {
                    type = perfQuerySpec.Entity.Type,
                    Value = perfQuerySpec.Entity.Value
                },
                metricId = perfQuerySpec.MetricId.Select(domainMetricId => new Proxy.PerfMetricId()
                {
                    counterId = domainMetricId.CounterId,
                    instance = domainMetricId.Instance
                }).ToArray(),
                intervalId = perfQuerySpec.IntervalId.GetValueOrDefault(DefaultIntervalId),
                maxSample = perfQuerySpec.MaxSample.GetValueOrDefault(DefaultMaxSample),
                maxSampleSpecified = true,
                intervalIdSpecified = true
            }
        };

        // The service content supplies the performance manager reference that the request targets,
        // and the port is the channel that carries the call.
        var serviceContent = _clientSessionModel.GetServiceContent(session);
        var vimService = _clientSessionModel.GetVimPort(session);

        var proxyPerfEntityMetricRequest = new Proxy.QueryPerfRequest(serviceContent.perfManager, performanceQuerySpec);
            
        _logger.LogDebug("Querying {MetricCount} performance metrics", perfQuerySpec.MetricId.Count);
        var proxyBasePerfEntityMetric = await vimService.QueryPerfAsync(proxyPerfEntityMetricRequest);
        // OfType keeps only PerfEntityMetric entries and drops entries of any other type. If
        // returnval is null, the null-conditional operator makes the whole result null, and
        // Translate handles that case.
        var proxyPerfEntityMetric = proxyBasePerfEntityMetric.returnval?.OfType<Proxy.PerfEntityMetric>().ToArray();
            
        _logger.LogInformation("Retrieved {MetricCount} performance entity metrics", 
            proxyPerfEntityMetric?.Length ?? 0);
            
        return Translate(proxyPerfEntityMetric);
    }
        
    /// <summary>
    /// Translates an array of proxy performance entity metrics into business objects.
    /// </summary>
    /// <param name="proxyMetrics">The proxy performance metrics to translate.</param>
    /// <returns>A list of translated performance entity metrics.</returns>
    private List<PerfEntityMetric> Translate(Proxy.PerfEntityMetric[] proxyMetrics)
    {
        var performanceMetrics = new List<PerfEntityMetric>();
        var stopwatch = System.Diagnostics.Stopwatch.StartNew();

        if (proxyMetrics == null)
        {
            _logger.LogWarning("No performance metrics returned from query");
            return performanceMetrics;
        }

        foreach (var perfEntityMetric in proxyMetrics)
        {
            var translatedMetric = _translator.Translate(perfEntityMetric);
            performanceMetrics.Add(translatedMetric);
        }

        stopwatch.Stop();

        // Log translation performance for large datasets
        if (proxyMetrics.Length > 50)
        {
            // This timing entry is written only when more than 50 metrics arrived. For example, 51
            // metrics produce one debug line with the elapsed milliseconds, while 50 produce none.
            _logger.LogDebug("Translated {MetricCount} performance metrics in {ElapsedMilliseconds}ms", 
                performanceMetrics.Count, stopwatch.ElapsedMilliseconds);
        }
        // Every input element is translated and added, so the count here always equals the input
        // length.
        _logger.LogInformation("Performance metric translation completed. Translated: {TranslatedCount}", performanceMetrics.Count);
        return performanceMetrics;
    }
}
