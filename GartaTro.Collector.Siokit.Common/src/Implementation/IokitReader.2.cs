using System;
using System.IO.Compression;
using GartaTro.Collector.Siokit.Common.Models;
using GartaTro.Collector.Siokit.Common.Utility;

namespace GartaTro.Collector.Siokit.Common.Implementation
{
    public enum ElementType
    {
        Unset,
        CommentTag,
        OpenTag,
        CloseTag,
        EmptyTag,
        XmlHeaderTag,
    };

    /// <summary>
    /// Iokit1 files are plain XML plogs; Iokit2 files are SIOKIT packages whose headers report a
    /// collector id.
    /// </summary>
    public enum IokitVersion
    {
        Iokit1,
        Iokit2,
    };


    /// <summary>
    /// Callbacks raised while reading a package. The out parameters let the caller supply the
    /// private key, keep state through the cookie, and report whether it consumed a file.
    /// </summary>
    public interface IIokitReaderCallback
    {
        // Collector Id is in the Iokit2 format. The callback should also return it in RSA format.
        bool OnValidateCollectorId(string collectorId, out string privateRsaKey);

        void OnIokitPlogHeaderV1(string collector, string collectorVersion, short iokitMinorVersion, PlogHeaderInfo plogHeaderInfo);

        // Note: iokitMinorVersion = iokitMinorVersion for collector iokit 2.1 does NOT use the collector iokit minor version.
        // iokitMinorVersion = 2 for 2.2 collectors, but we want the server to treat them as 2.1 collectors.  So for 2.2 input, we write 1 here.
        void OnIokitPlogHeaderV2(string collector, string collectorVersion, short iokitMinorVersion, string collectorId, PlogHeaderInfo plogHeaderInfo);
        void OnParseXml(Utf8Reader utf8Reader, PlogHeaderInfo plogHeaderInfo);
        void OnParseComplete(DateTime endUtcTime);

        // Must be over-riden if reading V2 files.
        void OnSiokitPackage(SiokitManifest manifest, string collectorId, long packageSizeBytes, out object cookie);
        /// <summary>
        /// didReadTheFile tells the reader whether the callback already consumed the stream.
        /// </summary>
        void OnPackageFile(object cookie, string collectorId, ManifestFileStream stream, long packageSizeBytes, out bool didReadTheFile);
        void OnPackageFileComplete(object cookie, SiokitManifest manifest, string collectorId);
    }


}
