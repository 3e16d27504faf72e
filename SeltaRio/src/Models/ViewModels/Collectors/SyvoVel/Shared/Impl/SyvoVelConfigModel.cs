/*
 * Holds the SyvoVel settings inside a NotifyObject, filled with defaults on construction, and
 * disposes that object along with the model.
 */
using System;
using SeltaRio.Utility.CustomObjects;
using SeltaRio.Utility.Enums;

namespace SeltaRio.Models.ViewModels.Collectors.SyvoVel.Shared.Impl
{
    public class SyvoVelConfigModel : ISyvoVelConfigModel, IDisposable
    {
        public SyvoVelConfigModel()
        {
            // The defaults upload straight away, don't anonymize, and poll every 2 minutes under a
            // 10-minute timeout, which leaves room for five polling periods. Every other field
            // keeps its type default.
            Configuration = new NotifyObject<SyvoVelConfig>
            {
                Value = new SyvoVelConfig
                {
                    UploadOption = CollectorRunOutputOptions.UploadNow,
                    Anonymize = false,
                    CollectionRunPollingPeriod = TimeSpan.FromMinutes(2),
                    CollectionRunPollTimeout = TimeSpan.FromMinutes(10)
                }
            };
        }
        public NotifyObject<SyvoVelConfig> Configuration { get; set; }
        public void Dispose()
        {
            // The null check matters because the public setter lets callers replace or clear
            // Configuration.
            Configuration?.Dispose();
        }
    }
}
