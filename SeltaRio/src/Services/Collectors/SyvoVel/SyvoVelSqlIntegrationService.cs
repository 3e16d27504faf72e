/*
 * Drives SQL Server workload collection for the SyvoVel project. The constructor wires a collector
 * service to the same instance manager, so server callbacks registered by RegisterCallback fill
 * the map that Collect later reads. Collect stamps performance settings onto every discovered
 * instance and runs the collector in the background. When the collector completes, Collect marks
 * AreAllCollectionsFinished and invokes the caller's finalization callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GartaTro.AssetType.SqlServer.Performance;
using GartaTro.Collector.Common.Helper;
using GartaTro.Collector.Common.Interfaces;
using SeltaRio.Services.Collectors.SyvoVel.Interfaces;
using SeltaRio.Utility.Classes;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Services.Collectors.SyvoVel
{
    public class SyvoVelSqlIntegrationService
    {
        private readonly ITrace _logger;
        private readonly ISyvoVelSqlCollectorService _syvoVelSqlCollectorService;
        private readonly IWmiInstanceManager _wmiInstanceManager;

        /// <summary>
        /// Optional names copied onto each instance's options at collection time; they are set
        /// through the internal setters before Collect runs.
        /// </summary>
        private string _siokitFileName;
        private string _opProjectName;

        public SyvoVelSqlIntegrationService(ITrace logger, IWmiInstanceManager wmiInstanceManager)
        {
            Enforce.NotNull(logger, nameof(logger));
            Enforce.NotNull(wmiInstanceManager, nameof(wmiInstanceManager));

            _logger = logger;
            _wmiInstanceManager = wmiInstanceManager;

            _syvoVelSqlCollectorService = GetCollectorService(logger, wmiInstanceManager);
            // Starts true so that nothing appears to be running before the first Collect; it is
            // false only while a collection is under way.
            AreAllCollectionsFinished = true;
        }

        public bool AreAllCollectionsFinished { get; private set; }

        private SyvoVelSqlCollectorService GetCollectorService(ITrace logger, IWmiInstanceManager wmiInstanceManager)
        {
            return new SyvoVelSqlCollectorService(logger, wmiInstanceManager, new ManifestConsumerHandler(), new SqlSyvoVelAssetAdaptorCreator());
        }

        internal void SetSiokitFileName(string value) => this._siokitFileName = value;
        internal void SetOpProjectName(string value) => this._opProjectName = value;

        public void RegisterCallback()
        {
            if (AppRunner.IsAnonymizeEnabled())
            {
                return;
            }

            // This assignment replaces any callback already set on the target manager. The method
            // skips it entirely when anonymization is on.
            TargetManager.Instance.Target2GenericCallback = (topic, payload) =>
            {
                _syvoVelSqlCollectorService.HandleCallback(topic, payload);
            };
        }

        public async Task Collect(Action finalizationCallback, System.Threading.CancellationToken token)
        {
            // Returns at once unless anonymization is off and the output option is set to upload
            // now.
            if (!ShouldWorkloadsCollect())
            {
                return;
            }

            try
            {
                IDictionary<Guid, List<SqlSyvoVelGatherOptions>> instances = GetWmiServersAndRespectiveSqlGatherOptions();
                AreAllCollectionsFinished = false;

                // ContinueWith runs whether the collection succeeded, faulted or was cancelled, so
                // finalization is signalled once for each started run, with a fault logged first.
                // If reading the instances throws before this point, the catch below logs it and
                // leaves both the flag and the callback untouched.
                await Task
                    .Run(() => _syvoVelSqlCollectorService.ProcessInstances(instances, token))
                    .ContinueWith(task =>
                    {
                        if (task.IsFaulted)
                        {
                            _logger.Error("Error when collecting SQL Server instances from SyvoVel project.", task.Exception);
                        }

                        SignalCollectionFinalized(finalizationCallback);
                    });
            }
            catch (Exception ex)
            {
                _logger.Error("Error when collecting SQL Server instances from SyvoVel project.", ex);
            }
        }

        private void SignalCollectionFinalized(Action finalizationCallback)
        {
            AreAllCollectionsFinished = true;
            AppRunner.Invoke(finalizationCallback);
        }

        /// <summary>
        /// Edits the options objects in place inside the instance manager's live dictionary and
        /// returns that same dictionary. For example, a Duration of 2 hours gives
        /// CollectionRunDurationInSeconds 7200, sampled every 120 seconds. The output base
        /// directory is set again on every call, replacing the random subfolder added by the
        /// previous run.
        /// </summary>
        private IDictionary<Guid, List<SqlSyvoVelGatherOptions>> GetWmiServersAndRespectiveSqlGatherOptions()
        {
            var instances = _wmiInstanceManager.GetInstances();

            foreach (var entry in instances)
            {
                entry.Value.ForEach(o =>
                {
                    o.CollectPerformance = true;
                    o.PerformanceFilesOutputDirectory = AppSettings.InfoSettings.APP_FOLDER_LOCATION + "\\OpSQL";
                    o.SampleRateInSeconds = 120;
                    o.CollectionRunDurationInSeconds = (int)AppRunner.Settings.Duration.TotalSeconds;

                    // A blank name leaves whatever value the options already held.
                    if (!string.IsNullOrWhiteSpace(_siokitFileName))
                    {
                        o.SiokitFileName = _siokitFileName;
                    }

                    if (!string.IsNullOrWhiteSpace(_opProjectName))
                    {
                        o.OpProjectName = _opProjectName;
                    }
                });
            }

            return instances;
        }

        private bool ShouldWorkloadsCollect()
        {
            return !AppRunner.IsAnonymizeEnabled() && AppRunner.Settings.OutputOption == CollectorRunOutputOptions.UploadNow;
        }
    }
}
