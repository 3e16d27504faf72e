using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GartaTro.Collector.Common.Interfaces;
using GartaTro.Collector.Next.Interfaces;
using GartaTro.Collector.Siokit.Common.Interfaces;
using GartaTro.Collector.Siokit.Common.Models;
using Newtonsoft.Json;
using JsonManifest = VALDAFEN.App.IoKitAnalysis.SiokitManifest;
using JsonManifestFile = VALDAFEN.App.IoKitAnalysis.ManifestFile;

namespace GartaTro.Collector.Siokit.Common.SiokitCommon
{
    /// <summary>
    /// Collects files and streams for a packaged upload and renders their JSON description. Entries
    /// whose size is zero are skipped, and the running total counts only the entries that were
    /// accepted.
    /// </summary>
    public class SiokitManifest : ISiokitManifest, ISiokitManifestReader
    {
        public SiokitManifest(ITrace trace, IPlatformInfo platformInfo)
        {
            if (trace == null)
                throw new ArgumentNullException("trace");
            if (platformInfo == null)
                throw new ArgumentNullException("platformInfo");

            _trace = trace;
            _platformInfo = platformInfo;
        }

        public void AddFileToManifest(string filename, string manifestFilename, string manifestType,
            CompressionOption compressionOption)
        {
            if (filename == null)
                throw new ArgumentNullException("filename");
            if (manifestFilename == null)
                throw new ArgumentNullException("manifestFilename");
            if (manifestType == null)
                throw new ArgumentNullException("manifestType");

            var fileInfo = new FileInfo(filename);
            // A missing file throws FileNotFoundException here from FileInfo.Length before
            // anything is added.
            if (fileInfo.Length == 0)
            {
                _trace.Info("Ignoring file " + filename + " because the file size is zero.");
                return;
            }

            if (compressionOption == CompressionOption.CompressUsingStandardGz && !manifestFilename.EndsWith(".gz"))
            {
                manifestFilename += ".gz";
            }

            // Only the path is stored, so the file must still exist with the same content when it
            // is packaged.
            _manifestFiles.Add(new ManifestFile {Filename = filename, ManifestFilename = manifestFilename, ManifestType = manifestType, CompressionOpt = compressionOption, OriginalFileSize = fileInfo.Length});

            // Uses the uncompressed length, so the total reflects the original data even when the
            // entry is gzipped.
            _originalSizeOfFiles += fileInfo.Length;
        }


        public void AddStreamToManifest(Stream stream, string manifestFilename, string manifestType,
            CompressionOption compressionOption)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");
            if (manifestFilename == null)
                throw new ArgumentNullException("manifestFilename");
            if (manifestType == null)
                throw new ArgumentNullException("manifestType");

            // Seeking is needed both to measure the length and to rewind the stream for later
            // reading.
            if (!stream.CanSeek)
            {
                throw new InvalidOperationException("Only seekable streams may be added to the SiokitManifest");
            }

            // Seeking to the end returns the stream length, for example 1024 for a 1 KB stream,
            // measured from the start rather than from the caller's position.
            var originalStreamLength = stream.Seek(0, SeekOrigin.End);
            if (originalStreamLength == 0)
            {
                _trace.Info("Ignoring file " + manifestFilename + " because the file size is zero.");
                return;
            }

            // Rewinds the stream so packaging reads it from the first byte.
            stream.Seek(0, SeekOrigin.Begin);

            if (compressionOption == CompressionOption.CompressUsingStandardGz && !manifestFilename.EndsWith(".gz"))
            {
                manifestFilename += ".gz";
            }

            // The stream is kept without copying, so the caller must not dispose or modify it
            // before packaging.
            _manifestFiles.Add(
                new ManifestFile
                {
                    InputStream = stream, 
                    ManifestFilename = manifestFilename,
                    ManifestType = manifestType,
                    CompressionOpt = compressionOption,
                    OriginalFileSize = originalStreamLength
                });

            _originalSizeOfFiles += originalStreamLength;
        }

        /// <summary>
        /// Runs synchronously. The returned task's result is false when the entry was skipped and
        /// true when it was added.
        /// </summary>
        public Task AddManifestEntryToManifestAsync(IManifestEntryConsumable manifestEntry)
        {
            if (manifestEntry == null)
                throw new ArgumentNullException("manifestEntry");

            // An entry whose Size throws, such as a CollectionError, fails here and is not added.
            var fileSize = manifestEntry.Size;
            if (fileSize == 0)
            {
                _trace.Info("Ignoring file " + manifestEntry.Name + " because the file size is zero.");
                return Task.FromResult(false);
            }


            _manifestFiles.Add(new ManifestEntryFile(manifestEntry));

            _originalSizeOfFiles += fileSize;

            return Task.FromResult(true);
        }

        public string GetJsonManifest()
        {
            // The asset type and at least one file are both required before the manifest can be
            // produced.
            if (_assetType == null)
                throw new InvalidOperationException("Asset type has not been set yet.");
            if (_manifestFiles.Count == 0)
                throw new InvalidOperationException("No manifest files have been added yet.");

            var jsonManifest = new JsonManifest
            {
                collectorVersion = _platformInfo.Collector,
                collectorPlatform = _platformInfo.CollectorPlatform,
                timestamp = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss") + "Z",
                utcOffset = _platformInfo.UtcOffsetMinutes,
                host = _platformInfo.Host,
                domain = _platformInfo.Domain,
                os = _platformInfo.OS,
                numFiles = _manifestFiles.Count(),
                assetType = _assetType,
                files = new List<JsonManifestFile>(_manifestFiles.Count),
            };
            foreach (var manifestFile in _manifestFiles)
            {
                var jsonFile = new JsonManifestFile
                {
                    fileName = manifestFile.ManifestFilename,
                    fileType = manifestFile.ManifestType,
                    isCompressed = manifestFile.CompressionOpt == CompressionOption.CompressUsingStandardGz,
                    offset = manifestFile.OffsetInSiokit,
                    length = manifestFile.LengthInSiokit,
                    integrity = manifestFile.Integrity
                };
                jsonManifest.files.Add(jsonFile);
            }

            return JsonConvert.SerializeObject(jsonManifest);
        }

        public void SetAssetType(string assetType)
        {
            if (assetType == null)
                throw new ArgumentNullException("assetType");

            _assetType = assetType;
        }

        public long GetOriginalSizeOfFiles()
        {
            return _originalSizeOfFiles;
        }

        public IEnumerable<IManifestFile> GetManifestFiles()
        {
            // Returns the live list rather than a copy, so adding files later changes what callers
            // enumerate.
            return _manifestFiles;
        }

        public int GetCountOfFiles()
        {
            return _manifestFiles.Count;
        }

        public string GetAssetType()
        {
            return _assetType;
        }

        private readonly List<IManifestFile> _manifestFiles = new List<IManifestFile>();
        private readonly ITrace _trace;
        private readonly IPlatformInfo _platformInfo;
        private string _assetType;
        private long _originalSizeOfFiles;
    }
}
