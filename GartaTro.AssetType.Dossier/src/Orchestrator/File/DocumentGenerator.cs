using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using GartaTro.AssetType.Dossier.Orchestrator.Models;
using GartaTro.AssetType.Dossier.Orchestrator.Resources;
using GartaTro.Assettype.Dossier.Orchestrator.Data;
using GartaTro.Collector.Common.Interfaces;
using Microsoft.Win32;

namespace GartaTro.AssetType.Dossier.Orchestrator.File {
    /// <summary>
    /// Get the Collector Module and Orchestrator version
    /// </summary>
    public class DossierVersion {
        /// <summary>
        /// Set our orchestrator module version
        /// </summary>
        public string Current;

        /// <summary>
        /// Orchestrator's application name
        /// </summary>
        public string App => Assembly.GetExecutingAssembly().GetName().Name ?? "Unknown";

        /// <summary>
        /// Set the orchestrator version from a string representation of the version.
        /// </summary>
        /// <param name="collectorVersion">The collector version as a string</param>
        public DossierVersion(string collectorVersion) {
            Current = collectorVersion;
        }
    }

    /// <summary>
    /// The DocumentGenerator will convert a list of collections into a
    /// ValdafenFDocumentType that can be saved to disk using the save routine.
    /// </summary>
    public class DocumentGenerator {
        private readonly DossierVersion _dossierVersion;

        private readonly ITrace _logger;

        /// <summary>
        /// Create a DocumentGenerator with the application's version information
        /// and a logger.
        /// </summary>
        /// <param name="dossierVersion">
        /// A DossierVersion created with the application's version information.
        /// </param>
        /// <param name="logger">
        /// The logger (Trace) that can can be used to log information.
        /// </param>
        public DocumentGenerator(DossierVersion dossierVersion, ITrace logger) {

            _dossierVersion = dossierVersion ?? throw new ArgumentNullException(nameof(dossierVersion));
            // A null logger is accepted and nothing here checks it.
            _logger = logger;
        }

        /// <summary>
        /// CreateDocumentType will create the document based up on the collections.
        /// </summary>
        /// <param name="collections">
        /// The set of collections to save off.
        /// </param>
        /// <returns>A document that represents the state of the DocumentGenerator</returns>
        public ValdafenFDocumentType CreateDocumentType(Collection[] collections) {
            return CreateDocument(collections);
        }

        /// <summary>
        /// CreateDocument will convert the internal collections,
        /// and assorted pieces of information and store them into a
        /// ValdafenFDocumentType.  This object can be serialized to XML.
        /// </summary>
        /// <param name="collections">
        /// An array of collections that will be embedded into the output document.
        /// </param>
        /// <returns>
        /// A ValdafenFDocumentType that can be serialized to XML.
        /// </returns>
        private ValdafenFDocumentType CreateDocument(Collection[] collections) {
            var document = new ValdafenFDocumentType();

            // The document schema version is fixed here and is independent of the collector
            // version.
            document.version = "1.0";

            // Header sections are filled before the per-path entries. Session info must see all
            // collections to find the overall time window.
            InitDocumentCollectorInfo(document);
            InitDocumentHostInfo(document);
            InitDocumentSessionInfo(document, collections);

            var i = 0;

            // There is one output path per collection, in the same order. A null array throws in
            // the session step before this line is reached.
            document.Path = new ValdafenFPath[collections.Length];

            foreach (var collection in collections) {
                var path = new ValdafenFPath();
                InitCollection(path, collection);
                document.Path[i++] = path;
            }

            return document;
        }

        private ValdafenFSizeBucketType[] CopySizeBucketArray(IList<BucketOfFilesBySize> sizeBuckets) {
            if (sizeBuckets == null) {
                throw new ArgumentNullException(nameof(sizeBuckets));
            }

            var i = 0;
            var buckets = new ValdafenFSizeBucketType[sizeBuckets.Count];

            foreach (var bucket in sizeBuckets) {
                var bucketOut = new ValdafenFSizeBucketType();

                // Counts are copied one for one; the source bucket's MaxFileSize becomes the
                // inclusive upper size for that bucket.
                bucketOut.maxFileSize = bucket.MaxFileSize;
                bucketOut.numberOfFiles = bucket.NumberOfFiles;
                bucketOut.sizeOfFiles = bucket.TotalSizeOfFiles;
                bucketOut.numberOfCompressedFiles = bucket.NumberOfCompressedFiles;
                bucketOut.sizeOfCompressedFiles = bucket.TotalSizeOfCompressedFiles;
                buckets[i++] = bucketOut;
            }

            return buckets;
        }

        private ValdafenFTimeBucketType[] CopyTimeBucketArray(TimeBucket[] timeBuckets) {
            if (timeBuckets == null) {
                throw new ArgumentNullException(nameof(timeBuckets));
            }

            var i = 0;
            var buckets = new ValdafenFTimeBucketType[timeBuckets.Length];

            foreach (var bucket in timeBuckets) {
                var bucketOut = new ValdafenFTimeBucketType();

                // The age span is truncated to whole hours and cast to int. For example, 36.9
                // hours gives 36. Spans over int.MaxValue hours do not fit.
                bucketOut.ageInHours = (int)bucket.Past.TotalHours;
                bucketOut.numberOfFiles = bucket.NumberOfFiles;
                bucketOut.sizeOfFiles = bucket.TotalSizeOfFiles;
                // Each time bucket carries its own size breakdown, so a null SizeBuckets on any
                // time bucket throws here.
                bucketOut.SizeBucket = CopySizeBucketArray(bucket.SizeBuckets);
                bucketOut.numberOfCompressedFiles = bucket.NumberOfCompressedFiles;
                bucketOut.sizeOfCompressedFiles = bucket.TotalSizeOfCompressedFiles;

                buckets[i++] = bucketOut;
            }

            return buckets;
        }

        /// <summary>
        /// InitCollection will initialize the passed ValdafenFPath from the Collection information.
        /// </summary>
        /// <param name="path">
        /// An uninitialized ValdafenFPath.
        /// </param>
        /// <param name="collection">
        /// The collection to use to initialize the ValdafenFPath.
        /// </param>
        private void InitCollection(ValdafenFPath path, Collection collection) {
            if (path == null) {
                throw new ArgumentNullException(nameof(path));
            }

            if (collection == null) {
                throw new ArgumentNullException(nameof(collection));
            }

            path.startTime = collection.Start;
            path.endTime = collection.End;
            path.path = collection.Path;
            path.numberOfFiles = collection.NumberOfFiles;
            path.sizeOfFiles = collection.TotalSizeOfFiles;
            path.numberOfCompressedFiles = collection.NumberOfCompressedFiles;
            path.sizeOfCompressedFiles = collection.TotalSizeOfCompressedFiles;

            // Error counts are always marked as specified so they are written even when zero.
            // Otherwise the serializer would drop these optional attributes.
            path.testForDedup = collection.TestForDeDup;
            path.dedupErrors = collection.DeDupErrors;
            path.dedupEstimate = collection.DeDupEstimate;
            path.dedupTestSize = collection.DeDupTestSize;
            path.filesTestedForDedup = collection.FilesTestedForDeDup;
            path.fileErrors = collection.FileErrors;
            path.directoryErrors = collection.DirectoryErrors;
            path.fileErrorsSpecified = true;
            path.directoryErrorsSpecified = true;

            // Status values are written as their enum names through ToString, not through the
            // Description attribute.
            path.backendCompression = collection.BackendCompressionTestStatus.ToString();
            path.compressibility = collection.CompressibilityStatus.ToString();

            // Note the name mapping: CompressedTestSize is the size after compression, and
            // CompressibilityTestSize is the size before compression.
            path.compressedSizeOfFilesTestedForCompressibility = collection.CompressedTestSize;
            path.filesTestedForCompressibility = collection.FilesTestedForCompressibility;
            path.sizeOfFilesTestedForCompressibility = collection.CompressibilityTestSize;
            path.testForCompressibilityErrors = collection.TestForCompressibilityErrors;

            path.BySize = CopySizeBucketArray(collection.SizeBuckets);

            // The modified buckets are filled from the written times.
            path.ByCreated = CopyTimeBucketArray(collection.CreatedTimeBuckets);
            path.ByAccessed = CopyTimeBucketArray(collection.AccessedTimeBuckets);
            path.ByModified = CopyTimeBucketArray(collection.WrittenTimeBuckets);

            // This list is sorted by size, so taking the first entries gives the largest
            // extensions.
            var extensions = collection.ExtensionTable.GetSortedCollectionBySize();

            var topCount = 0;

            // The output is capped at 100 entries, so the array is sized to the smaller of the
            // count and 100. With 250 extensions only the first 100 are kept. With 0 extensions
            // the array is empty.
            if (extensions.Count < 100) {
                path.TopExtensions = new ValdafenFExtensionType[extensions.Count];

                topCount = extensions.Count;
            }
            else {
                path.TopExtensions = new ValdafenFExtensionType[100];

                topCount = 100;
            }

            var index = 0;

            // Grab 100 extensions out the in collection of extensions.

            foreach (var extensionElement in extensions) {
                path.TopExtensions[index] = new ValdafenFExtensionType();
                path.TopExtensions[index].extension = extensionElement.Extension;
                path.TopExtensions[index].numberOfFiles = extensionElement.NumberOfFiles;
                path.TopExtensions[index].sizeOfFiles = extensionElement.TotalSizeOfFiles;
                path.TopExtensions[index].numberOfCompressedFiles = extensionElement.NumberOfCompressedFiles;
                path.TopExtensions[index].sizeOfCompressedFiles = extensionElement.TotalSizeOfCompressedFiles;

                index++;

                // The loop stops once the array is full, so no write goes past topCount.
                if (index >= topCount) {
                    break;
                }
            }

            // Get the known extension categories

            var knownCategories = collection.ExtensionTable.GetSortedKnownCollectionsBySize();

            index = 0;
            // Every known category is written with no cap, in the sorted order returned.
            path.KnownExtensions = new ValdafenFKnownExtensionCategoryType[knownCategories.Count];

            foreach (var categoryElement in knownCategories) {
                path.KnownExtensions[index] = new ValdafenFKnownExtensionCategoryType();
                path.KnownExtensions[index].category = categoryElement.Category;
                path.KnownExtensions[index].numberOfFiles = categoryElement.NumberOfFiles;
                path.KnownExtensions[index].sizeOfFiles = categoryElement.TotalSizeOfFiles;
                path.KnownExtensions[index].numberOfCompressedFiles = categoryElement.NumberOfCompressedFiles;
                path.KnownExtensions[index].sizeOfCompressedFiles = categoryElement.TotalSizeOfCompressedFiles;

                index++;
            }
        }

        /// <summary>
        /// InitDocumentCollectorInfo will initialize Collector information.
        /// </summary>
        private void InitDocumentCollectorInfo(ValdafenFDocumentType document) {
            if (document == null) {
                throw new ArgumentNullException(nameof(document));
            }

            document.CollectorInformation = new ValdafenFCollectorInformationType();
            document.CollectorInformation.app = _dossierVersion.App;
            document.CollectorInformation.version = _dossierVersion.Current;
        }

        /// <summary>
        /// InitDocumentHostInfo will load the host-relative information into a
        /// ValdafenFDocumentType.  For example, the system name, the operating system.
        /// </summary>
        /// <param name="document">
        /// A ValdafenFDocumentType into which the host-related information will be loaded.
        /// </param>
        private void InitDocumentHostInfo(ValdafenFDocumentType document) {
            if (document == null) {
                throw new ArgumentNullException(nameof(document));
            }

            document.HostInformation = new ValdafenFHostInformationType();
            // Domain and machine name come from the account and host running the process, not from
            // the scanned share.
            document.HostInformation.domain = Environment.UserDomainName;
            document.HostInformation.hostname = Environment.MachineName;

            // Read from the registry
            // where its under "SOFTWARE\Microsoft\Windows NT\CurrentVersion" and the key is "ProductName"
            string osName = null;

            try {
                var keyPath = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";

                // OpenSubKey returns null if the key is absent, and GetValue returns null if the
                // value is missing. Either case throws inside the try and falls through to the
                // fallback below.
                using (var key = Registry.LocalMachine.OpenSubKey(keyPath)) {
                    osName = key.GetValue("ProductName").ToString();
                }
            }
            catch (Exception) {
                // A failsafe is needed for any invalid permissioning, keys unavailable, etc.
                osName = Environment.OSVersion.VersionString;
            }

            document.HostInformation.os = osName;
            // This is the local offset at the time the document is generated, in whole minutes.
            // For example, UTC-5 gives -300.
            document.HostInformation.utcOffsetMinutes = (int)DateTimeOffset.Now.Offset.TotalMinutes;
        }

        /// <summary>
        /// InitDocumentSessionInfo will initialize the SessionInformationType.
        /// </summary>
        /// <param name="document">
        /// A document that will have its SessionInformation initialized.  The
        /// SessionInformation will be initialized with the earliest start time
        /// from all of the collections and the latest end time from all of the
        /// collections.
        /// </param>
        /// <param name="collections">
        /// An array of Collection objects with which to gather information.
        /// </param>
        private void InitDocumentSessionInfo(ValdafenFDocumentType document, Collection[] collections) {
            if (document == null) {
                throw new ArgumentNullException("document");
            }

            // What I'm looking for here is the earliest start time and
            // latest ending time.

            var start = new DateTime(0);
            // Zero ticks means not set. If no collection ever ran, both session times stay at zero
            // ticks.
            var end = new DateTime(0);

            foreach (var collection in collections) {
                // Look for a collection that has a start of zero, this means it never
                // actually ran.

                if (collection.Start.Ticks != 0) {
                    // The first collection that ran seeds both bounds. Later collections only
                    // widen them.
                    if (start.Ticks == 0) {
                        start = collection.Start;
                        end = collection.End;
                    }
                    else {
                        // Grab the earliest start available

                        if (collection.Start.Ticks < start.Ticks) {
                            start = collection.Start;
                        }

                        // Grab the latest end time available.

                        if (collection.End.Ticks > end.Ticks) {
                            // The end time only needs Start to be nonzero. A collection that
                            // started but has zero End ticks cannot lower the end.
                            end = collection.End;
                        }
                    }
                }
            }

            document.SessionInformation = new ValdafenFSessionInformationType();
            document.SessionInformation.start = start;
            document.SessionInformation.end = end;
        }
    }
}
