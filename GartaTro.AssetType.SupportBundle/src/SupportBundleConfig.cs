/*
 * How far back to collect and the size limits, in bytes, of the support bundle and of its logs,
 * temp files, SIOKIT files and warning files. SeltaRio's SupportBundleConfirmationService (the Help
 * tab's support bundle) fills it in; SupportBundleAdaptor reads it.
 */
using System;

namespace GartaTro.AssetType.SupportBundle
{
    public class SupportBundleConfig
    {
        public TimeSpan CollectionTimespan { get; set; }
        public long MaxTotalSize { get; set; }
        public long MaxTotalLogsSize { get; set; }
        public long MaxTotalTempFilesSize { get; set; }
        public long MaxTotalSiokitsSize { get; set; }
        public long MaxTotalWarnFileSize { get; set; }
    }
}
