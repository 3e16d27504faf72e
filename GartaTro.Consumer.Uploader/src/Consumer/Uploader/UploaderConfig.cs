using GartaTro.Collector.Siokit.Common;

namespace GartaTro.Consumer.Uploader
{
    /// <summary>
    /// Options for the upload consumer. The Uploader constructor fills null BaseUrl, CollectorId
    /// and key values from the session configuration.
    /// </summary>
    public class UploaderConfig
    {
        /// <summary>
        /// Web service URL of the upload service.
        /// </summary>
        /// <remarks>
        /// This is a required property and if not provided it will use the default configured
        /// in component.config for the profile being collected.
        /// </remarks>
        public string BaseUrl { get; set; }

        /// <summary>
        /// Get or set the Collector ID.
        /// </summary>
        /// <remarks>
        /// This is a required property and if not provided it will use the default configured
        /// in component.config for the profile being collected.
        /// </remarks>
        public string CollectorId { get; set; }


        /// <summary>
        /// Base 64 encoded RSA Private key in PEM format, used to sign the upload request.
        /// </summary>
        /// <remarks>
        /// This is a required property and if not provided it will use the default configured
        /// in component.config for the profile being collected.
        /// </remarks>
        public string PrivateB64PemRsaKey { get; set; }

        /// <summary>
        /// Alias of property PrivateB64PemRsaKey.
        /// </summary>
        public string ClientKey
        {
            // Both names read and write the same storage, so setting either one overwrites the
            // other.
            get { return PrivateB64PemRsaKey; }
            set { PrivateB64PemRsaKey = value; }
        }


        /// <summary>
        /// Get or set project name.
        /// </summary>
        /// <remarks>
        /// This is an optional property. If not provided there will be no project name for
        /// any created upload session.
        /// </remarks>
        public string ProjectName { get; set; }

        /// <summary>
        /// Get the asset type associated with this session (if any).
        /// </summary>
        public string AssetType { get; set; }




        /// <summary>
        /// Indicate whether to ignore server certificate errors during the upload phase.
        /// </summary>
        public bool IgnoreServerCertificateErrors { get; set; }

        /// <summary>
        /// Indicate whether to bypass http proxy authentication done by the web client when foing the upload requests.
        /// </summary>
        public bool BypassProxy { get; set; }

        /// <summary>
        /// Request timeout in seconds to use when uploading each separate file fragment.
        /// </summary>
        public int RequestTimeoutSeconds { get; set; }


        /// <summary>
        /// Ignore some files: collector file for instance.
        /// </summary>
        public bool IgnoreDefaultFiles { get; set; }


        /// <summary>
        /// Every value starts unset. A RequestTimeoutSeconds of 0 leaves the HttpClient default
        /// timeout in place.
        /// </summary>
        public UploaderConfig()
        {
        }
    }
}
