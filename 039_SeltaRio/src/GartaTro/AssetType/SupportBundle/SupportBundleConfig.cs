/*
 * The configuration the Help tab's support bundle hands to the collection session
 * (SupportBundleConfirmationService): how far back to collect and the size limits, in bytes, of
 * the bundle and of its logs, temp files, SIOKIT files and warning files. The support-bundle asset
 * type that reads it is not in the tree (pending, issue 27); once that library lands this class
 * belongs there.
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
