/*
 * Holds the default collection settings in a change-notifying wrapper. The wrapper is built once
 * in the constructor from fixed timings plus flags read from the app runner, and disposing the
 * model disposes the wrapper.
 */
using System;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Enums;

namespace SeltaRio.SyvoVel.Shared.Impl
{
    public class SyvoVelConfigModel : ISyvoVelConfigModel
    {
        public SyvoVelConfigModel(IAppRunner appRunner)
        {
            // Defaults: upload immediately, poll the run every 2 minutes with a 10-minute poll
            // timeout, and poll guest VM performance every 60 minutes, or every 15 when the
            // VmPerformance15Minutes test flag is on.
            Configuration = new NotifyObject<SyvoVelConfig>
            {
                Value = new SyvoVelConfig
                {
                    UploadOption = CollectorRunOutputOptions.UploadNow,
                    Anonymize = appRunner.IsAnonymizeEnabled(),
                    CollectionRunPollingPeriod = TimeSpan.FromMinutes(2),
                    CollectionRunPollTimeout = TimeSpan.FromMinutes(10),
                    GuestVmCollectionPollingPeriod = appRunner.IsTestFlagEnabled("VmPerformance15Minutes") ? TimeSpan.FromMinutes(15) :  TimeSpan.FromMinutes(60)
                }
            };
        }
        
        public NotifyObject<SyvoVelConfig> Configuration { get; set; }

        public void Dispose()
        {
            Configuration?.Dispose();
           
        }
    }
}
