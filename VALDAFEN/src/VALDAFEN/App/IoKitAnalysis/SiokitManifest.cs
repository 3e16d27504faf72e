using System;
using System.Collections.Generic;
using System.Linq;
using GartaTro.Collector.Common.Interfaces;

namespace VALDAFEN.App.IoKitAnalysis
{
    /// <summary>
    /// Storage for the collector file entry data parsed from the
    /// SIOKIT file.
    /// </summary>
    public class ManifestFile
    {
        /// <summary>
        /// The original filename from the SIOKIT client.
        /// </summary>
        public string fileName { get; set; }

        /// <summary>
        /// The file type identifier (commonly BIN?, XML, JSON, TXT).
        /// </summary>
        public string fileType { get; set; }

        /// <summary>
        /// True if the file was compressed by the SIOKIT client.
        /// </summary>
        public bool isCompressed { get; set; }

        /// <summary>
        /// The offset of the file data in the ciphertext.
        /// </summary>
        public long offset { get; set; }

        /// <summary>
        /// The length of the file data as it appears in the ciphertext.
        /// </summary>
        public long length { get; set; }

        /// <summary>
        /// SHA256 hash of the original file.
        /// </summary>
        public string integrity { get; set; }
    }

    /// <summary>
    /// Storage for the collector package entry data parsed from the
    /// SIOKIT file.
    /// </summary>
    public class SiokitManifest
    {
        /// <summary>
        /// The collector version information.
        /// </summary>
        public string collectorVersion { get; set; }

        /// <summary>
        /// The collector's platform string.
        /// </summary>
        public string collectorPlatform { get; set; }

        /// <summary>
        /// The formatted text of the UTC synchronization time
        /// associated with the package.
        /// </summary>
        public string timestamp { get; set; }

        public int utcOffset { get; set; }

        /// <summary>
        /// The host name from the collector.
        /// </summary>
        public string host { get; set; }

        /// <summary>
        /// The domain name of the collector host.
        /// </summary>
        public string domain { get; set; }

        /// <summary>
        /// The OS name and version the collector is running on.
        /// </summary>
        public string os { get; set; }

        /// <summary>
        /// The number of files in the package.
        /// </summary>
        public int numFiles { get; set; }

        /// <summary>
        /// The type of the asset recorded by the collector (SERVER,
        /// NETWORK, APPLIANCE).
        /// </summary>
        public string assetType { get; set; }

        /// <summary>
        /// The list of files contained in the package.
        /// </summary>
        public IList<ManifestFile> files { get; set; }
    }

    /// <summary>
    /// Unpacks the files contained in a SIOKIT package file into an output directory.
    /// </summary>
    public class SiokitUnpacker : IIokitReaderCallback
    {
        public static string[] UnpackSiokitPackageFile(string siokitFilename, string outputDirectory, string siokitKeyFile, ITrace logger)
        {
            SiokitUnpacker unpacker = new SiokitUnpacker(siokitFilename, outputDirectory, siokitKeyFile, logger);
            return unpacker.Run();
        }

        /// <summary>
        /// Create a new SiokitUnpacker object.
        /// </summary>
        /// <param name="siokitFilename">The path to the location of the SIOKIT file.</param>
        /// <param name="outputDirectory">The path to the location for any extracted files.</param>
        /// <param name="siokitKeyFile">The path to the location of the provisioned RSA private key file.</param>
        /// <param name="logger">The instance of the logger to use for reporting statuses.</param>
        private SiokitUnpacker(string siokitFilename, string outputDirectory, string siokitKeyFile, ITrace logger)
        {
            if (siokitFilename == null)
            {
                throw new ArgumentNullException(nameof(siokitFilename));
            }

            if (outputDirectory == null)
            {
                throw new ArgumentNullException(nameof(outputDirectory));
            }

            if (siokitKeyFile == null)
            {
                throw new ArgumentNullException(nameof(siokitKeyFile));
            }

            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }

            _siokitFilename = siokitFilename;
            _outputDirectory = outputDirectory;
            _siokitKeyFile = siokitKeyFile;
            _logger = logger;
        }

        /// <summary>
        /// Ensures we can access the paths we need. Throws on error.
        /// </summary>
        private void ValidatePaths()
        {
            _logger.Debug("Validating file paths...");

            if (!System.IO.File.Exists(_siokitFilename))
            {
                _logger.Error("The siokit file was not found: " + _siokitFilename);
                throw new System.IO.FileNotFoundException("Siokit file not found");
            }

            if (!System.IO.Directory.Exists(_outputDirectory))
            {
                _logger.Error("The output directory does not exist: " + _outputDirectory);
                throw new System.IO.DirectoryNotFoundException("Output directory does not exist.");
            }

            if (!System.IO.File.Exists(_siokitKeyFile))
            {
                _logger.Error("The SIOKIT private key file is not found: " + _siokitKeyFile);
                throw new System.IO.FileNotFoundException("The SIOKIT private key file is not found.");
            }
        }

        /// <summary>
        /// Runs the SIOKIT package file parsing.
        /// </summary>
        private string[] Run()
        {
            ValidatePaths();
            LoadKeyFile();

            using (System.IO.FileStream logStream = new System.IO.FileStream(_siokitFilename,
                                                                             System.IO.FileMode.Open,
                                                                             System.IO.FileAccess.Read,
                                                                             System.IO.FileShare.Read))
            {
                IokitReader logger = new IokitReader(_logger,
                                                     this,
                                                     logStream);
                logger.Parse();
                logStream.Close();
            }

            return _outputFiles.ToArray();
        }

        /// <summary>
        /// Loads the key file to a string in memory.
        /// </summary>
        private void LoadKeyFile()
        {
            _logger.Debug("Loading SIOKIT private key file...");

            try
            {
                _rsaKeyString = System.IO.File.ReadAllText(_siokitKeyFile);
            }
            catch (Exception e)
            {
                _logger.Error("Unexpected exception loading the SIOKIT private key file: " + _siokitKeyFile);
                throw new InvalidOperationException("Unexpected exception loading the SIOKIT private key file", e);
            }
        }

        /// <summary>
        /// Transforms the filename from the manifest into a filesystem-safe
        /// filename by replacing all invalid characters with the one ABCD char
        /// that is most similar.
        /// </summary>
        /// <param name="manifestFilename">The raw</param>
        /// <returns>The substituted string, or the original string if there were
        /// no replacements.</returns>
        private string GetSafeFilename(string manifestFilename)
        {
            return
                new string((from ch in manifestFilename
                            select invalidFileNameChars.Contains(ch) ? Convert.ToChar(invalidFileNameChars.IndexOf(ch) % 26 + 'A') : ch)
                           .ToArray());
        }

        /// <summary>
        /// Callback for Generic reads out of the SIOKIT file. This is a low-level API.
        /// </summary>
        /// <param name="collectorId">The collector ID to search for in the \a collectorKeys container.
        /// </param>
        /// <param name="privateRsaKey">The private RSA key corresponding to the public RSA key that will be used to encrypt/decrypt the file.</param>
        /// <returns>True to search for the key to decrypt the SIOKIT file with.</returns>
        bool IIokitReaderCallback.OnValidateCollectorId(string collectorId, out string privateRsaKey)
        {
            if (_rsaKeyString == null)
            {
                throw new InvalidOperationException("Key file not loaded.");
            }

            _collectorId = collectorId;

            _logger.Debug("Collector ID: " + collectorId);
            privateRsaKey = _rsaKeyString;
            return true;
        }

        /// <summary>
        /// SyvoVel version 1 plog header callback.
        /// </summary>
        /// <param name="collector">The name of the data collector (always SyvoVel)</param>
        /// <param name="collectorVersion">The version of the SyvoVel collector.</param>
        /// <param name="iokitMinorVersion">The minor version number parsed from the IOKIT version. (ie - IOKIT v200 -> 0).</param>
        /// <param name="plogHeaderInfo">The parsed header information.</param>
        void IIokitReaderCallback.OnIokitPlogHeaderV1(string collector, string collectorVersion, short iokitMinorVersion, PlogHeaderInfo plogHeaderInfo)
        {
            throw new NotImplementedException("This library does not support SyvoVel SIOKITs.");
        }

        /// <summary>
        /// SyvoVel version 2 plog header callback
        /// </summary>
        /// <param name="collector">The name of the data collector (always SyvoVel)</param>
        /// <param name="collectorVersion">The version of the SyvoVel collector.</param>
        /// <param name="iokitMinorVersion">The minor version number parsed from the IOKIT version. (ie - IOKIT v200 -> 0).</param>
        /// <param name="collectorId">The ID of the data collector system.</param>
        /// <param name="plogHeaderInfo">The parsed header information.</param>
        void IIokitReaderCallback.OnIokitPlogHeaderV2(string collector, string collectorVersion, short iokitMinorVersion, string collectorId, PlogHeaderInfo plogHeaderInfo)
        {
            throw new NotImplementedException("This library does not support SyvoVel SIOKITs.");
        }

        /// <summary>
        /// SyvoVel plog XML data was opened callback.
        /// </summary>
        /// <param name="utf8Reader">An instance of the UTF-8 reader linked to the SyvoVel XML data.</param>
        /// <param name="plogHeaderInfo">A header information instance used to find the XML data.</param>
        void IIokitReaderCallback.OnParseXml(Utf8Reader utf8Reader, PlogHeaderInfo plogHeaderInfo)
        {
            throw new NotImplementedException("This library does not support SyvoVel SIOKITs.");
        }

        /// <summary>
        /// SyvoVel plog parse complete callback.
        /// </summary>
        /// <param name="endUtcTime">The end time of the parsed data in UTC.</param>
        void IIokitReaderCallback.OnParseComplete(DateTime endUtcTime)
        {
            throw new NotImplementedException("This library does not support SyvoVel SIOKITs.");
        }

        /// <summary>
        /// The SIOKIT file begin callback.
        /// </summary>
        /// <param name="manifest">
        /// The SiokitManifest information about the collector and asset.
        /// </param>
        /// <param name="collectorId">The collector ID of the client the SIOKIT file is for.</param>
        /// <param name="packageSizeBytes">The number of bytes in the full decoded package.</param>
        /// <param name="cookie">Unused cookie value</param>
        void IIokitReaderCallback.OnSiokitPackage(SiokitManifest manifest, string collectorId, long packageSizeBytes, out object cookie)
        {
            if (manifest == null)
            {
                throw new ArgumentNullException(nameof(manifest));
            }

            // We just need the SIOKIT manifest file to create the output files, if it
            // exists. Store it and carry on.
            _siokitManifest = manifest;

            cookie = null;

            _logger.Debug($"Package size in bytes: {packageSizeBytes}");
        }

        /// <summary>
        /// The SIOKIT file IOKIT package callback.
        /// </summary>
        /// <param name="cookie">Unused cookie value.</param>
        /// <param name="collectorId">The collector ID of the client this package data was created by.</param>
        /// <param name="stream">The stream for reading the decrypted data out of the SIOKIT file.</param>
        /// <param name="packageSizeBytes">The total size of the decoded SIOKIT package.</param>
        /// <param name="didReadTheFile">Set to whether or not the file was successfully extracted by the callback.</param>
        void IIokitReaderCallback.OnPackageFile(object cookie, string collectorId, ManifestFileStream stream, long packageSizeBytes, out bool didReadTheFile)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            if (stream.File == null)
            {
                throw new InvalidOperationException($"{nameof(stream.File)} cannot be null");
            }

            string safeOutputFilepath = GetSafeFilename(stream.File.fileName);

            _logger.Debug("Extracting file: " + safeOutputFilepath);

            // We leave the filename intact in the output path, and create the
            // directories the file will sit in under the output directory.
            string outputFilePath = System.IO.Path.Combine(_outputDirectory, safeOutputFilepath);
            string outputFileDir = System.IO.Path.GetDirectoryName(outputFilePath);

            if (!System.IO.Directory.Exists(outputFileDir))
            {
                _logger.Debug("Creating folders: " + outputFileDir);
                System.IO.Directory.CreateDirectory(outputFileDir);
            }

            // We do not overwrite files we have already extracted, if there are multiple files
            // with the same name, we rename the output file to avoid overwriting the previously
            // extracted file.
            if (System.IO.File.Exists(outputFilePath))
            {
                string filenameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(outputFilePath);
                string extPart = System.IO.Path.GetExtension(outputFilePath);
                string dirPart = System.IO.Path.GetDirectoryName(outputFilePath);
                int copy = 1;

                while (System.IO.File.Exists(outputFilePath))
                {
                    string newFilename = string.Format("{0}_{1}{2}",
                                                       filenameWithoutExtension,
                                                       ++copy,
                                                       extPart);

                    outputFilePath = System.IO.Path.Combine(dirPart, newFilename);
                }

                // Report the name change in the log.
                this._logger.Debug($"File {safeOutputFilepath} existed in directory; File was extracted as {outputFilePath} to avoid filename collision");
            }


            // Copy the file out of the SIOKIT file.
            using (System.IO.FileStream fileWriter = new System.IO.FileStream(outputFilePath,
                     System.IO.FileMode.CreateNew,
                     System.IO.FileAccess.Write,
                     System.IO.FileShare.None))
            {
                stream.CopyTo(fileWriter);
            }

            didReadTheFile = true;
            _outputFiles.Add(outputFilePath);
        }

        /// <summary>
        /// The SIOKIT IOKIT package file callback.
        ///
        /// This is the last callback for the SIOKIT unpacking process. 
        /// </summary>
        /// <param name="cookie">Unused cookie value.</param>
        /// <param name="manifest">The manifest file listing the files contained by the SIOKIT file.</param>
        /// <param name="collectorId">The collector ID of the collector that created this SIOKIT file.</param>
        void IIokitReaderCallback.OnPackageFileComplete(object cookie, SiokitManifest manifest, string collectorId)
        {
            _logger.Debug("Package file completely parsed.");
        }

        // Conversion table for replacing invalid filename characters with
        // ASCII upper-case characters based on their position in this list.
        private static readonly IList<char> invalidFileNameChars = System.IO.Path.GetInvalidFileNameChars();

        /// <summary>
        /// Store the ITrace logger for our debugging output.
        /// </summary>
        private readonly ITrace _logger;

        /// <summary>
        /// Caches the path where we extract files.
        /// </summary>
        private readonly string _outputDirectory;

        /// <summary>
        /// Caches the path to the SIOKIT file being unpacked.
        /// </summary>
        private readonly string _siokitFilename;

        /// <summary>
        /// Caches the path to the RSA private key file.
        /// </summary>
        private readonly string _siokitKeyFile;

        /// <summary>
        /// Caches the collector's ID from the SIOKIT file.
        /// </summary>
        private string _collectorId;

        /// <summary>
        /// Caches the RSA private key file.
        /// </summary>
        private string _rsaKeyString;

        /// <summary>
        /// Caches the the callback information from the SIOKIT package/file manifest.
        /// </summary>
        private SiokitManifest _siokitManifest;

        /// <summary>
        /// Caches the renamed file paths of the output files.
        /// </summary>
        private readonly List<string> _outputFiles = new List<string>();
    }
}
