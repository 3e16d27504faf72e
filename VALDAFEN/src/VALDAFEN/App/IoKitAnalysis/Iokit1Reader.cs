using GartaTro.Collector.Common.Interfaces;
using System;
using System.IO;

namespace VALDAFEN.App.IoKitAnalysis
{
    #region Class Iokit1Reader

    /// <summary>
    /// A reader object that reads the Iokit1 file and passes its contents to the callback for Iokit version 1.
    /// </summary>
    public class Iokit1Reader : IokitReaderBase
    {
        #region Constructors

        /// <summary>
        /// Readonly Constructor.
        /// </summary>
        public Iokit1Reader(ITrace logger, IIokitReaderCallback callback, Stream file)
            : base(logger, callback, file)
        {
        }

        #endregion // Constructors


        #region Parsing Helpers

        /// <summary>
        /// Executes and parses the plog file.
        /// </summary>
        public override void Parse()
        {
            // Reading the header advances the file past the XML header, leaving it at the start of
            // the compressed payload that ParseBinaryPayload reads.
            PlogHeaderInfo plogHeaderInfo = ReadHeaderInfo();

            // The version is only logged when out of range; the cast below still truncates it to a
            // short.
            if (plogHeaderInfo.Version < Int16.MinValue || plogHeaderInfo.Version > Int16.MaxValue)
            {
                _logger.Warn($"plogHeaderInfo.Version is outside the range for a short int {plogHeaderInfo.Version}");
            }

            _callback.OnIokitPlogHeaderV1(plogHeaderInfo.Collector,
                                           plogHeaderInfo.CollectorVersion,
                                           (short) plogHeaderInfo.Version,
                                           plogHeaderInfo);

            ParseBinaryPayload(plogHeaderInfo);
            // Signalled only after the whole payload has been handed to the callback without an
            // exception.
            this._callback.OnParseComplete(plogHeaderInfo.EndTimeUtc);
        }

        /// <summary>
        /// Read the header information of the XML in the IOKITv1 file.
        /// </summary>
        /// <returns></returns>
        private PlogHeaderInfo ReadHeaderInfo()
        {
            // This reader is abandoned after the header, so whatever position it leaves the file
            // at is where decompression begins.
            Utf8Reader utf8Reader = new Utf8Reader(this._file, _isDebug);

            // Expecting XML tag as the first element.
            XmlElement xmlTag = XmlElement.ReadFrom(utf8Reader);
            ValidateXmlHeaderTag(xmlTag);

            // Expecting PLOG tag as the second element.
            XmlElement xmlTag2 = XmlElement.ReadFrom(utf8Reader);
            // Comments may sit between the XML declaration and the PLOG tag and are skipped;
            // anything else is taken as the PLOG tag.
            while (xmlTag2.ElementType == ElementType.CommentTag)
            {
                xmlTag2 = XmlElement.ReadFrom(utf8Reader);
            }
            PlogHeaderInfo plogHeaderInfo = this.ValidatePLogTag(xmlTag2);

            // advance 1 so that we don't have to deal with a NULL at the beginning
            utf8Reader.Read();

            return plogHeaderInfo;
        }

        // An XML tag looks like this:
        // [ 0] 3C 3F 78 6D 6C 20 76 65 72 73 69 6F 6E 3D 31 [<?xml version=1]
        // [16] 2E 30 20 65 6E 63 6F 64 69 6E 67 3D 22 45 55 [.0 encoding="EU]
        // [32] 43 2D 4A 50 22 3F 3E 00                      [C-JP"?>.        ]
        // We will simply check for the tag but not fully parse its contents.
        private void ValidateXmlHeaderTag(XmlElement xmlTag)
        {
            if (xmlTag == null)
                throw new ArgumentNullException("xmlTag");

            // Verify the xmlTag object is in fact an XML tag object.
            if (xmlTag.ElementType != ElementType.XmlHeaderTag)
                throw new IokitReaderException("Expected XML header tag not found.");
        }

        private PlogHeaderInfo ValidatePLogTag(XmlElement xmlTag)
        {
            if (xmlTag == null)
                throw new ArgumentNullException("xmlTag");

            return new PlogHeaderInfo(xmlTag, IokitVersion.Iokit1);
        }

        /// <summary>
        /// Parse in the binary zlib compressed payload.
        /// </summary>
        private void ParseBinaryPayload(PlogHeaderInfo plogHeaderInfo)
        {
            if (plogHeaderInfo == null)
                throw new ArgumentNullException("plogHeaderInfo");

            // create a Stream that reads the binary zip compressed remaining part of the file.
            using (Iokit1BinaryPayloadReader binPayloadReader = new Iokit1BinaryPayloadReader(this._file))
            {
                // A second Utf8Reader decodes the decompressed bytes, so the callback sees the
                // payload as text rather than compressed data.
                Utf8Reader utf8Reader = new Utf8Reader(binPayloadReader, _isDebug);
                _callback.OnParseXml(utf8Reader, plogHeaderInfo);
            }
        }
        #endregion // Parsing Helpers
    }

    #endregion // Class Iokit1Reader
}
