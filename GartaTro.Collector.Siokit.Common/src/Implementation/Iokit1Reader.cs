/*
 * Parses a version-1 file: it reads a plain XML prolog and root element from the start of the
 * stream to build header info, reports that header to the callback, then hands the rest of the
 * stream to the callback's XML parser and finally signals completion with the header's end time.
 * The header has to be read first because the header reader and the payload reader share the same
 * stream and its position.
 */
using GartaTro.Collector.Common.Interfaces;
using System;
using System.IO;

namespace GartaTro.Collector.Siokit.Common.Implementation
{
    public class Iokit1Reader : IokitReaderBase
    {
        public Iokit1Reader(ITrace logger, IIokitReaderCallback callback, Stream file) : base(logger, callback, file)
        {
        }

        public override void Parse()
        {
            PlogHeaderInfo plogHeaderInfo = ReadHeaderInfo();
            // The version is narrowed to short for the callback; an out-of-range value is only
            // logged, and the cast in C#'s default unchecked context then wraps it, e.g. 40000
            // becomes -25536.
            if (plogHeaderInfo.Version < short.MinValue || plogHeaderInfo.Version > short.MaxValue)
            {
                _logger.Warn(string.Format("plogHeaderInfo.Version is outside the range for a short int {0}", plogHeaderInfo.Version));
            }
            _callback.OnIokitPlogHeaderV1(plogHeaderInfo.Collector, plogHeaderInfo.CollectorVersion, (short)plogHeaderInfo.Version, plogHeaderInfo);
            ParseBinaryPayload(plogHeaderInfo);
            _callback.OnParseComplete(plogHeaderInfo.EndTimeUtc);
        }

        private PlogHeaderInfo ReadHeaderInfo()
        {
            Utf8Reader utf8Reader = new Utf8Reader(_file, _isDebug);
            XmlElement xmlTag = XmlElement.ReadFrom(utf8Reader);
            ValidateXmlHeaderTag(xmlTag);

            xmlTag = XmlElement.ReadFrom(utf8Reader);
            // Any number of comment elements may sit between the XML declaration and the root
            // element; they are skipped so that xmlTag ends on the first non-comment element.
            while (xmlTag.ElementType == ElementType.CommentTag)
            {
                xmlTag = XmlElement.ReadFrom(utf8Reader);    // Read plog                
            }

            PlogHeaderInfo plogHeaderInfo = ValidatePLogTag(xmlTag);

            // The character after the root tag is consumed here, before the payload reader takes
            // over the same stream.
            utf8Reader.Read(); // Extra newline

            return plogHeaderInfo;
        }

        private void ValidateXmlHeaderTag(XmlElement xmlTag)
        {
            if (xmlTag == null)
            {
                throw new ArgumentNullException("xmlTag");
            }

            if (xmlTag.ElementType != ElementType.XmlHeaderTag)
            {
                throw new IokitReaderException("Expected XML header tag not found.");
            }
        }

        private PlogHeaderInfo ValidatePLogTag(XmlElement xmlTag)
        {
            if (xmlTag == null)
            {
                throw new ArgumentNullException("xmlTag");
            }

            return new PlogHeaderInfo(xmlTag, IokitVersion.Iokit1);
        }

        private void ParseBinaryPayload(PlogHeaderInfo plogHeaderInfo)
        {
            if (plogHeaderInfo == null)
            {
                throw new ArgumentNullException("plogHeaderInfo");
            }

            // The payload reader is disposed as soon as OnParseXml returns, so the callback must
            // finish with the XML reader inside that call.
            using (Iokit1BinaryPayloadReader binaryReader = new Iokit1BinaryPayloadReader(_file))
            {
                Utf8Reader xmlReader = new Utf8Reader(binaryReader, _isDebug);          // Wrap it in a Utf8 reader for now.
                _callback.OnParseXml(xmlReader, plogHeaderInfo);
            }
        }
    }
}
